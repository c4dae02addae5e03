namespace Privizo.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder
    // または Visual Studio のようなツールを使用して、自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ErrorMessageResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMessageResource() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Privizo.Properties.ErrorMessageResource", typeof(ErrorMessageResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの 
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string C00001 {
            get {
                return ResourceManager.GetString("C00001", resourceCulture);
            }
        }
        
        public static string C00002 {
            get {
                return ResourceManager.GetString("C00002", resourceCulture);
            }
        }
        
        public static string C00003 {
            get {
                return ResourceManager.GetString("C00003", resourceCulture);
            }
        }
        
        public static string C00004 {
            get {
                return ResourceManager.GetString("C00004", resourceCulture);
            }
        }
        
        public static string C00005 {
            get {
                return ResourceManager.GetString("C00005", resourceCulture);
            }
        }
        
        public static string C00006 {
            get {
                return ResourceManager.GetString("C00006", resourceCulture);
            }
        }
        
        public static string C00007 {
            get {
                return ResourceManager.GetString("C00007", resourceCulture);
            }
        }
        
        public static string C00008 {
            get {
                return ResourceManager.GetString("C00008", resourceCulture);
            }
        }
        
        public static string C00009 {
            get {
                return ResourceManager.GetString("C00009", resourceCulture);
            }
        }
        
        public static string C00010 {
            get {
                return ResourceManager.GetString("C00010", resourceCulture);
            }
        }
        
        public static string C00011 {
            get {
                return ResourceManager.GetString("C00011", resourceCulture);
            }
        }
        
        public static string C00012 {
            get {
                return ResourceManager.GetString("C00012", resourceCulture);
            }
        }
        
        public static string C00013 {
            get {
                return ResourceManager.GetString("C00013", resourceCulture);
            }
        }
        
        public static string C00014 {
            get {
                return ResourceManager.GetString("C00014", resourceCulture);
            }
        }
        
        public static string C00015 {
            get {
                return ResourceManager.GetString("C00015", resourceCulture);
            }
        }
        
        public static string C00016 {
            get {
                return ResourceManager.GetString("C00016", resourceCulture);
            }
        }
        
        public static string C00017 {
            get {
                return ResourceManager.GetString("C00017", resourceCulture);
            }
        }
        
        public static string C00018 {
            get {
                return ResourceManager.GetString("C00018", resourceCulture);
            }
        }
        
        public static string C00019 {
            get {
                return ResourceManager.GetString("C00019", resourceCulture);
            }
        }
        
        public static string C00020 {
            get {
                return ResourceManager.GetString("C00020", resourceCulture);
            }
        }
        
        public static string C00021 {
            get {
                return ResourceManager.GetString("C00021", resourceCulture);
            }
        }
        
        public static string C00022 {
            get {
                return ResourceManager.GetString("C00022", resourceCulture);
            }
        }
        
        public static string C00023 {
            get {
                return ResourceManager.GetString("C00023", resourceCulture);
            }
        }
        
        public static string C00024 {
            get {
                return ResourceManager.GetString("C00024", resourceCulture);
            }
        }
        
        public static string C00025 {
            get {
                return ResourceManager.GetString("C00025", resourceCulture);
            }
        }
        
        public static string C00026 {
            get {
                return ResourceManager.GetString("C00026", resourceCulture);
            }
        }
        
        public static string C00027 {
            get {
                return ResourceManager.GetString("C00027", resourceCulture);
            }
        }
        
        public static string C00028 {
            get {
                return ResourceManager.GetString("C00028", resourceCulture);
            }
        }
        
        public static string C00029 {
            get {
                return ResourceManager.GetString("C00029", resourceCulture);
            }
        }
        
        public static string C00030 {
            get {
                return ResourceManager.GetString("C00030", resourceCulture);
            }
        }
        
        public static string C00031 {
            get {
                return ResourceManager.GetString("C00031", resourceCulture);
            }
        }
        
        public static string C00032 {
            get {
                return ResourceManager.GetString("C00032", resourceCulture);
            }
        }
        
        public static string C00033 {
            get {
                return ResourceManager.GetString("C00033", resourceCulture);
            }
        }
        
        public static string C00034 {
            get {
                return ResourceManager.GetString("C00034", resourceCulture);
            }
        }
        
        public static string C00035 {
            get {
                return ResourceManager.GetString("C00035", resourceCulture);
            }
        }
        
        public static string C00036 {
            get {
                return ResourceManager.GetString("C00036", resourceCulture);
            }
        }
        
        public static string C00037 {
            get {
                return ResourceManager.GetString("C00037", resourceCulture);
            }
        }
        
        public static string C01001 {
            get {
                return ResourceManager.GetString("C01001", resourceCulture);
            }
        }
        
        public static string C01002 {
            get {
                return ResourceManager.GetString("C01002", resourceCulture);
            }
        }
        
        public static string C01003 {
            get {
                return ResourceManager.GetString("C01003", resourceCulture);
            }
        }
        
        public static string C01004 {
            get {
                return ResourceManager.GetString("C01004", resourceCulture);
            }
        }
        
        public static string C01005 {
            get {
                return ResourceManager.GetString("C01005", resourceCulture);
            }
        }
        
        public static string C01006 {
            get {
                return ResourceManager.GetString("C01006", resourceCulture);
            }
        }
        
        public static string C01007 {
            get {
                return ResourceManager.GetString("C01007", resourceCulture);
            }
        }
        
        public static string C01008 {
            get {
                return ResourceManager.GetString("C01008", resourceCulture);
            }
        }
        
        public static string C01009 {
            get {
                return ResourceManager.GetString("C01009", resourceCulture);
            }
        }
        
        public static string C01010 {
            get {
                return ResourceManager.GetString("C01010", resourceCulture);
            }
        }
        
        public static string C01011 {
            get {
                return ResourceManager.GetString("C01011", resourceCulture);
            }
        }
        
        public static string C01012 {
            get {
                return ResourceManager.GetString("C01012", resourceCulture);
            }
        }
        
        public static string C01013 {
            get {
                return ResourceManager.GetString("C01013", resourceCulture);
            }
        }
        
        public static string C01014 {
            get {
                return ResourceManager.GetString("C01014", resourceCulture);
            }
        }
        
        public static string D01001 {
            get {
                return ResourceManager.GetString("D01001", resourceCulture);
            }
        }
        
        public static string DB0006 {
            get {
                return ResourceManager.GetString("DB0006", resourceCulture);
            }
        }
        
        public static string DB0007 {
            get {
                return ResourceManager.GetString("DB0007", resourceCulture);
            }
        }
        
        public static string DB0008 {
            get {
                return ResourceManager.GetString("DB0008", resourceCulture);
            }
        }
        
        public static string DB0009 {
            get {
                return ResourceManager.GetString("DB0009", resourceCulture);
            }
        }
        
        public static string DM04001 {
            get {
                return ResourceManager.GetString("DM04001", resourceCulture);
            }
        }
        
        public static string DM04002 {
            get {
                return ResourceManager.GetString("DM04002", resourceCulture);
            }
        }
        
        public static string DM04003 {
            get {
                return ResourceManager.GetString("DM04003", resourceCulture);
            }
        }
        
        public static string DM04004 {
            get {
                return ResourceManager.GetString("DM04004", resourceCulture);
            }
        }
        
        public static string DM04005 {
            get {
                return ResourceManager.GetString("DM04005", resourceCulture);
            }
        }
        
        public static string DM04006 {
            get {
                return ResourceManager.GetString("DM04006", resourceCulture);
            }
        }
        
        public static string DM04007 {
            get {
                return ResourceManager.GetString("DM04007", resourceCulture);
            }
        }
        
        public static string DM04008 {
            get {
                return ResourceManager.GetString("DM04008", resourceCulture);
            }
        }
        
        public static string DM04009 {
            get {
                return ResourceManager.GetString("DM04009", resourceCulture);
            }
        }
        
        public static string DM04010 {
            get {
                return ResourceManager.GetString("DM04010", resourceCulture);
            }
        }
        
        public static string DM04011 {
            get {
                return ResourceManager.GetString("DM04011", resourceCulture);
            }
        }
        
        public static string DM04012 {
            get {
                return ResourceManager.GetString("DM04012", resourceCulture);
            }
        }
        
        public static string DM04013 {
            get {
                return ResourceManager.GetString("DM04013", resourceCulture);
            }
        }
        
        public static string DM04014 {
            get {
                return ResourceManager.GetString("DM04014", resourceCulture);
            }
        }
        
        public static string DM04015 {
            get {
                return ResourceManager.GetString("DM04015", resourceCulture);
            }
        }
        
        public static string DM04016 {
            get {
                return ResourceManager.GetString("DM04016", resourceCulture);
            }
        }
        
        public static string DM04017 {
            get {
                return ResourceManager.GetString("DM04017", resourceCulture);
            }
        }
        
        public static string DM04018 {
            get {
                return ResourceManager.GetString("DM04018", resourceCulture);
            }
        }
        
        public static string DM04019 {
            get {
                return ResourceManager.GetString("DM04019", resourceCulture);
            }
        }
        
        public static string DM04020 {
            get {
                return ResourceManager.GetString("DM04020", resourceCulture);
            }
        }
        
        public static string DM04021 {
            get {
                return ResourceManager.GetString("DM04021", resourceCulture);
            }
        }
        
        public static string DM04022 {
            get {
                return ResourceManager.GetString("DM04022", resourceCulture);
            }
        }
        
        public static string P11001 {
            get {
                return ResourceManager.GetString("P11001", resourceCulture);
            }
        }
        
        public static string P11002 {
            get {
                return ResourceManager.GetString("P11002", resourceCulture);
            }
        }
        
        public static string SP03001 {
            get {
                return ResourceManager.GetString("SP03001", resourceCulture);
            }
        }
        
        public static string SP03002 {
            get {
                return ResourceManager.GetString("SP03002", resourceCulture);
            }
        }
        
        public static string SP03003 {
            get {
                return ResourceManager.GetString("SP03003", resourceCulture);
            }
        }
    }
}
