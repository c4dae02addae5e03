/*
 * Holds one parse outcome: the token list in reverse Polish notation plus an error flag, position,
 * message and id, all fixed in a constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Common.Calculator.Parsers {
    public class ParseResult
    {
        private readonly List<String> _reversePolishNotation;
        override public String ToString()
        {
            return String.Format(@"ParseResult : Result = {0}, HasError = {1}, Message = {2}, Pos = {3}, Id = {4}", String.Join(":", Result), HasError, Message, Pos, Id);
        }

        /// <summary>
        /// Copies the list into a new array on each read and gives an empty array when the list is
        /// null, as in both error constructors, so callers never get null.
        /// </summary>
        public String[] Result => _reversePolishNotation?.ToArray() ?? new String[0];
        public bool HasError { get; }
        public int Pos { get; }
        public String Message { get; }
        public int Id { get; }

        public ParseResult()
        {
            this._reversePolishNotation = new List<string>();
            this.HasError = false;
            this.Pos = -1;
            this.Id = 0;
            this.Message = "success";
        }

        public ParseResult(List<string> rpn, bool error = false, int pos = -1, string msg = "success", int id = 0)
        {
            this._reversePolishNotation = rpn;
            this.HasError = error;
            this.Pos = pos;
            this.Id = id;
            this.Message = msg;
        }

        /// <summary>
        /// Always sets HasError and stores no token list.
        /// </summary>
        public ParseResult(int pos = -1, string msg = "") : this(null, true, pos, msg)
        {
        }

        /// <summary>
        /// The error flag defaults to true; the token list is null either way.
        /// </summary>
        public ParseResult(bool error = true, int pos = -1, string msg = "", int id = 0) : this(null, error, pos, msg, id)
        { }
    }

}
