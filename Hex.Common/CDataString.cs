/*
 * Wraps a string in a serializable object that converts implicitly to and from string, so either
 * type can be passed where the other is expected.
 */
#region

using System;

#endregion

namespace Hex.Common
{
	[Serializable]
	public class CDataString
	{
		#region Constants and Fields

		private string m_Value;

		#endregion

		#region Public Properties

		public string Value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}

		#endregion

		#region Constructors and Destructors

		public CDataString(string value)
		{
			m_Value = value;
		}

		#endregion

		#region Public Methods

		public static implicit operator string(CDataString o)
		{
			// A null CDataString throws NullReferenceException here, because o is dereferenced
			// without a check.
			return o.m_Value;
		}

		public static implicit operator CDataString(string dataString)
		{
			// Each conversion creates a new instance, even for a null string, which gives a
			// non-null wrapper whose Value is null.
			return new CDataString(dataString);
		}

		public override string ToString()
		{
			return m_Value;
		}

		#endregion
	}
}
