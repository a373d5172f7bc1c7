/*
 * Runs the SampleCalc calculator on one person and input, first in process through
 * ProdCalcLoad.Invoke and then through ProdCalcLoad.Service against a ProductServer on a local
 * URL. It prints each result as markup. The server and the Service call share the key "key", and
 * both read calculators from the same base directory.
 */
using System;
using System.Windows.Forms;
using Library;
using Library.Proxy;

namespace SampleApp
{
	public class SampleApp
	{
		static public int Main(string[] a_args)
		{
			string							dir, url;
			Packet							person, input, output;
			ProductServer.ProductServer		server;

			dir		= AppDomain.CurrentDomain.BaseDirectory;
			url		= "http://127.0.0.1:8731/";
			person	= new Packet();
			input	= new Packet();
			output	= new Packet();
			try
			{
				// Missing arguments throw IndexOutOfRangeException here, which the catch below
				// turns into a printed message and exit code 1.
				person["Age"]	= a_args[0];
				input["Sum"]	= a_args[1];
				Console.Write(ProdCalcLoad.GetInfoXML(dir, "SampleCalc"));
				ProdCalcLoad.Invoke(dir, "SampleCalc", new ProdProfile(), person, input, output, "Premium", delegate(int a_percent) { Console.WriteLine(a_percent + "%"); return true; });
				Console.Write("Invoke:\r\n" + output.MarkupOut(false));
				server = new ProductServer.ProductServer(url, dir, "key");
				try
				{
					ProdCalcLoad.Service((Form)null, new ProxySetup(null), url, 10000, "Sample", "key", "SampleCalc", person, input, output, "Premium");
				}
				finally
				{
					// Stopping in finally closes the listener even when Service throws, which ends
					// the server's background thread.
					server.Stop();
				}
				Console.Write("Service:\r\n" + output.MarkupOut(false));
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				return 1;
			}
			return 0;
		}
	}
}
