/*
 * Reads and writes construction files as JSON text, optionally encrypted. Save serializes a
 * ConstructionEntity stamped with the migration's current file version and passes the text to
 * SaveText. SaveText encrypts or writes plain text depending on the IsFileEncrypt app setting.
 * Load reverses this through LoadText and Deserialize. LoadText decides by inspecting the file
 * itself rather than the setting, so files saved under either setting stay readable.
 */
using Newtonsoft.Json;
using Privizo.Common.Encryptor;
using Privizo.Common.Serializers.Json;
using Privizo.Core;
using Privizo.Core.Entities.Construction;
using System.IO;
using System.Configuration;

namespace Privizo.Files
{
    public static class PrivizoFile
    {
        static readonly JsonSerializer<ConstructionEntity> constructionSerializer = new JsonSerializer<ConstructionEntity>();
        /// <summary>
        /// Read from app settings on every access, so a changed setting takes effect on the next
        /// save; bool.Parse throws when the key is absent or not "true"/"false".
        /// </summary>
        static bool IsFileEncrypt => bool.Parse(ConfigurationManager.AppSettings["IsFileEncrypt"]);

        /// <summary>
        /// Stamping CurrentFileVersion lets PrivizoFileMigration later run only the upgrades newer
        /// than this file.
        /// </summary>
        public static string Serialize(ConstructionEntity construction) 
            => constructionSerializer.Serialize(construction, PrivizoFileMigration.CurrentFileVersion);


        public static ConstructionEntity Deserialize(string text, params JsonConverter[] converters) =>
            constructionSerializer.Deserialize(text, converters);

        public static int ReadVersion(Newtonsoft.Json.Linq.JObject jobj) => JsonSerializer<ConstructionEntity>.ReadVersion(jobj);

        /// <summary>
        /// jsonテキストをファイルパスに保存する(ファイル暗号化に対応)
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public static bool SaveText(string filePath, string text)
        {
            if (IsFileEncrypt)
            {
                FileEncryptor fileEncryptor = new FileEncryptor();

                using (var ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text)))
                {
                    return fileEncryptor.SaveFileAndEncrypt(filePath, ms);
                }
            }
            else
            {
                try
                {
                    File.WriteAllText(filePath, text);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        public static string LoadText(string filePath)
        {
            FileEncryptor fileEncryptor = new FileEncryptor();
            if (fileEncryptor.IsCheckEncryptFile(filePath))
            {
                // The decrypted bytes are read as UTF-8, the same encoding SaveText uses before
                // encrypting.
                using (MemoryStream ms = fileEncryptor.ReadFileAndDecrypt(filePath))
                    return System.Text.Encoding.UTF8.GetString(ms.ToArray());

            }
            else
            {
                return File.ReadAllText(filePath);
            }
        }

        /// <summary>
        /// sculdファイルを保存する
        /// </summary>
        /// <param name="construction"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool Save(ConstructionEntity construction, string filePath)
        {
            string Text = Serialize(construction);
            return SaveText(filePath, Text);
        }

        /// <summary>
        /// sculdファイルを読み込む
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static ConstructionEntity Load(string filePath) => Deserialize(LoadText(filePath));

    }

}
