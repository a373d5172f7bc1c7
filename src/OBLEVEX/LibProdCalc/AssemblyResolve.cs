/*
 * Resolves assemblies the runtime cannot find by loading a same-named .DLL from one directory.
 */
using System;
using System.IO;
using System.Reflection;

namespace Library
{
	public class AssemblyResolve
	{
		private	string	m_dir;

		public AssemblyResolve(string a_dir)
		{
			m_dir = a_dir;
		}

		public Assembly EventHandler(object a_sender, ResolveEventArgs a_args)
		{
			string		file;

			// The directory is concatenated, so it must end with a separator.
			file = m_dir + new AssemblyName(a_args.Name).Name + ".DLL";
			return File.Exists(file)?LibAssembly.AssemblyUtility.Get(file):null;
		}
	}
}
