/*
 * Plain data holder grouping a Connection array, a string and a ConnectionType.
 */
namespace LordaTor.DBUtility
{
    using System;

    internal class ConnectionData
    {
        public Connection[] Connections;
        public string String;
        public ConnectionType Type;
    }
}
