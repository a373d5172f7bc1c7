/*
 * xUnit tests that drive ProdCalcLoad with the SampleCalc calculator from the test's base
 * directory. They run it both in process and through a ProductServer on a free loopback port. They
 * also check Packet's markup round trip and the rounding and minimum/maximum helpers inherited
 * from ProdCalc.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Library;
using Library.Proxy;
using Xunit;

public class ProdCalcTests
{
	/// <summary>
	/// Trims any trailing separator and adds exactly one, because AssemblyResolve joins the
	/// directory to file names by plain concatenation.
	/// </summary>
	static	string	Dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;

	/// <summary>
	/// Subclass only to reach ProdCalc's rounding and minimum/maximum helpers.
	/// </summary>
	class Rules : ProdCalc
	{
		public decimal[] Figures()
		{
			return new decimal[] { Round(2.345m, 2), Round(-2.345m, 2), RoundDown(2.349m, 2), RoundUp(2.341m, 2), Minimum(3, 1, 2), Maximum(3, 1, 2) };
		}
	}

	static Packet Values(string a_name, string a_value)
	{
		Packet		packet;

		packet = new Packet();
		packet[a_name] = a_value;
		return packet;
	}

	static void Serve(string a_key, Packet a_out)
	{
		TcpListener						port;
		string							url;
		ProductServer.ProductServer		server;

		// Port 0 makes the OS pick a free port; the listener is stopped again so that
		// ProductServer's HttpListener can take that port.
		port = new TcpListener(IPAddress.Loopback, 0);
		port.Start();
		url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
		port.Stop();
		// The server always uses "key", so any other a_key makes its MD5 check fail.
		server = new ProductServer.ProductServer(url, Dir, "key");
		try
		{
			ProdCalcLoad.Service((Form)null, new ProxySetup(null), url, 10000, "Gate", a_key, "SampleCalc", Values("Age", "37"), Values("Sum", "1234"), a_out, "Premium");
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void GetInfoReadsTheCalculatorsFields()
	{
		Packet		info;

		info = ProdCalcLoad.GetInfo(Dir, "SampleCalc");
		Assert.Equal("1.0", info["VNum"]);
		Assert.Equal("Sample", info["Product"]);
		Assert.Equal("<VNum Data=\"1.0\" />\r\n<Comment Data=\"Sample calculator\" />\r\n<Product Data=\"Sample\" />\r\n", ProdCalcLoad.GetInfoXML(Dir, "SampleCalc"));
	}

	[Fact]
	public void GetObjectMakesTheCalculator()
	{
		Assert.Equal("SampleCalc.SampleCalc", ProdCalcLoad.GetObject(Dir, "SampleCalc").GetType().FullName);
	}

	[Fact]
	public void InvokeRunsDoCalcWithProgress()
	{
		Packet		output;
		string		percents;

		output = new Packet();
		percents = string.Empty;
		// SampleCalc reports 50 and then 100. With age 37 and sum 1234, the premium is 1234 * 37 /
		// 1000 = 45.658, rounded to 45.66, and the term is min(65 - 37, 30) = 28.
		ProdCalcLoad.Invoke(Dir, "SampleCalc", new ProdProfile(), Values("Age", "37"), Values("Sum", "1234"), output, "Premium", delegate(int a_percent) { percents += a_percent + " "; return true; });
		Assert.Equal("50 100 ", percents);
		Assert.Equal("45.66", output["Premium"]);
		Assert.Equal("28", output["Term"]);
	}

	[Fact]
	public void ServiceRunsTheCalculatorOnTheServer()
	{
		Packet		output;

		// The Old entry must be gone afterwards, so the test expects Service to replace the output
		// packet's contents rather than add to them.
		output = Values("Old", "1");
		Serve("key", output);
		Assert.Equal("<Premium Data=\"45.66\" />\r\n<Term Data=\"28\" />\r\n", output.MarkupOut(false));
	}

	[Fact]
	public void ErrorsNameWhereTheyHappened()
	{
		// Each message is expected to start with the ProdCalcLoad method it came from. Invoke's
		// message also names the class, its comment and its version, and wraps the calculator's
		// own message in braces.
		Assert.StartsWith("ProdCalcLoad.GetObject - Cannot load file", Assert.Throws<Exception>(() => ProdCalcLoad.GetObject(Dir, "NoCalc")).Message);
		Assert.Equal("ProdCalcLoad.Invoke - Error in class \"SampleCalc\" (Sample calculator Version 1.0) {Sum is empty}",
			Assert.Throws<Exception>(() => ProdCalcLoad.Invoke(Dir, "SampleCalc", new ProdProfile(), new Packet(), new Packet(), new Packet(), "Premium")).Message);
		Assert.Equal("ProdCalcLoad.Service - Wrong MD5", Assert.Throws<Exception>(() => Serve("other", new Packet())).Message);
	}

	[Fact]
	public void PacketMarkupComesBackUnchanged()
	{
		Packet		packet, back;

		// The value holds every character SecurityElement.Escape rewrites, so MarkupIn must give
		// back the raw text, and a second MarkupOut must give the same markup in the order B then
		// A.
		packet = Values("B", "<&\"'>");
		packet["A"] = "x";
		back = new Packet();
		back.MarkupIn(packet.MarkupOut(true), "Packet");
		Assert.Equal("<&\"'>", back["B"]);
		Assert.Equal(packet.MarkupOut(true), back.MarkupOut(true));
	}

	[Fact]
	public void RoundingAndMinimumMaximumRules()
	{
		// Round takes halves away from zero for both signs (2.345 to 2.35, -2.345 to -2.35). For
		// these positive values, RoundDown drops the extra digits and RoundUp raises them. Minimum
		// and Maximum take three arguments as well as two.
		Assert.Equal(new decimal[] { 2.35m, -2.35m, 2.34m, 2.35m, 1, 3 }, new Rules().Figures());
	}
}
