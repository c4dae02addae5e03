/*
 * Base for location path records: it holds the path's node list, which must not be null, and the
 * target node, and is shared by the basic unit price and price table path types.
 */
using System;
using System.Collections.Generic;

namespace Privizo.Model.Location.Entities
{
    public abstract class BaseLocationPathEntity
    {
        public IEnumerable<Int64> Nodes { get; protected set; }

        public Int64 TargetNode { get; protected set; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BaseLocationPathEntity(
            IEnumerable<Int64> nodes,
            Int64 targetNode)
        {
            this.Nodes = nodes ?? throw new ArgumentNullException();
            this.TargetNode = targetNode;
        }
    }
}
