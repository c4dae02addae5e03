/*
 * Collects error messages from a register or check step. The result counts as an error as soon as
 * one message has been added, and ToString joins the messages one per line.
 */
using System;
using System.Collections.Generic;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 登録・チェック処理の結果（メッセージがあればエラー）
    /// </summary>
    public class ModelResult
    {
        private readonly List<string> messages = new List<string>();

        public void Add(string message)
        {
            messages.Add(message);
        }

        public bool HasError()
        {
            return messages.Count > 0;
        }

        public override string ToString()
        {
            return string.Join(Environment.NewLine, messages);
        }
    }
}
