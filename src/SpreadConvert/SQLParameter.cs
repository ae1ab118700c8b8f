/*
 * Holds a Key and an untyped Value, both null until assigned.
 */
using System;
using System.Data.SqlClient;
using System.Data.Odbc;

namespace SpreadConvert
{
	public class SQLParameter 
	{
		public string Key;
		public Object Value;

		public SQLParameter()
		{

		}
	}

}
