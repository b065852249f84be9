/*
 * Joins three mutable static fields into a dotted string such as 1.0.0; the database version
 * returns that same client string.
 */
using System;

namespace com.obnetia
{
	public class Version
	{
		public static int ClientMajor = 1;
		public static int ClientMinor = 0;
		public static int ClientBuild = 0;

		public static string getDatabaseVersion() {
			return Version.getClientVersion();
		}
		public static string getClientVersion() {
			return Version.ClientMajor + "." + Version.ClientMinor + "." + Version.ClientBuild;
		}
	}
}
