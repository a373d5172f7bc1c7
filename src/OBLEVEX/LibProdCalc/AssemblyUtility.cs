/*
 * Loads an assembly from the file's bytes, leaving the file unlocked.
 */
using System.IO;
using System.Reflection;

namespace LibAssembly
{
	public class AssemblyUtility
	{
		static public Assembly Get(string a_file)
		{
			return Assembly.Load(File.ReadAllBytes(a_file));
		}
	}
}
