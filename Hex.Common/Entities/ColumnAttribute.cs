/*
 * Marks a property with the name of the column it maps to, plus optional primary-key,
 * auto-increment and default-expression settings. AllowMultiple lets one property carry several of
 * these, and Inherited=false keeps overriding properties from picking them up.
 */
#region Using directives

using System;

#endregion

namespace Hex.Common.Entities
{
	// Custom Attribute class
    [AttributeUsage(AttributeTargets.Property, Inherited=false, AllowMultiple=true)]
    public sealed class ColumnAttribute : Attribute
    {
        private readonly string _colName;

        public ColumnAttribute(string colName)
        {
            _colName = colName;
        }

        public string ColumnName
        {
            get
            {
                return _colName;
            }
        }

        /// <summary>
        /// Both flags stay false unless set as named arguments, for example [Column("Id",
        /// IsPrimaryKey = true)].
        /// </summary>
        bool _IsPrimaryKey = false;
        public bool IsPrimaryKey
        {
            get { return _IsPrimaryKey; }
            set { _IsPrimaryKey = value; }
        }

        bool _IsAutoIncreased = false;
        public bool IsAutoIncreased
        {
            get { return _IsAutoIncreased; }
            set { _IsAutoIncreased = value; }
        }

        /// <summary>
        /// Stays null unless set as a named argument.
        /// </summary>
        string _DefaultExpr;
        public string DefaultExpr
        {
            get
            {
                return _DefaultExpr;
            }
            set
            {
                _DefaultExpr = value;
            }
        }
    }
}
