/*
 * Builds Web API URLs by joining a root URL to an action path and adding a query string made from
 * an object's properties.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    /// <summary>
    /// Web APIのURLを組み立てる
    /// </summary>
    internal class PathBuilder
    {
        /// <summary>
        /// Web APIのルートURL(既定値はアプリケーション設定 WebApi:RootUrl)
        /// </summary>
        public string RootUrl { get; set; } = ConfigurationManager.AppSettings["WebApi:RootUrl"];

        public string GetWebApiPath(string actionPath)
        {
            // Trimming means "root/" and "root" both give "root/Master/GetMaster". A null RootUrl
            // throws here.
            return this.RootUrl.TrimEnd('/') + "/" + actionPath;
        }

        public async Task<string> CombineQuery(string path, object query)
        {
            // Reads the public properties by reflection and converts the values with the invariant
            // culture, and null becomes empty.
            var pairs = query.GetType().GetProperties()
                .Select(p => new KeyValuePair<string, string>(p.Name, Convert.ToString(p.GetValue(query), CultureInfo.InvariantCulture)));
            using (var content = new FormUrlEncodedContent(pairs))
            {
                // For example, revision 2 and code "A B" give "?revision=2&code=A+B".
                return path + "?" + await content.ReadAsStringAsync();
            }
        }
    }
}
