/*
 * Constant full .NET type names, as Type.FullName reports them, for comparing against a value's
 * type. INT64 and LONG both map to System.Int64, and FLOAT maps to System.Single.
 */
using System;

namespace QUABETO.ComLib
{
    public class SystemTypeString
    {
        public const string INT32 = "System.Int32";
        public const string INT64 = "System.Int64";
        public const string LONG = "System.Int64";
        public const string DOUBLE = "System.Double";
        public const string FLOAT = "System.Single";
        public const string DECIMAL = "System.Decimal";
        public const string STRING = "System.String";
        public const string DATETIME = "System.DateTime";
        public const string BOOL = "System.Boolean";
    }
}
