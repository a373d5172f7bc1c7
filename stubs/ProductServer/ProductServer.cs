// Stand-in for the product server, not the real one: answers ManagerObj's SOAP operation Service on HttpListener
// and runs the product's calculator from its folder through ProdCalcLoad.Invoke.
using System;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using Library;

namespace ProductServer
{
	public class ProductServer
	{
		private	HttpListener	m_listener;
		private	string			m_dir;
		private	string			m_key;

		public ProductServer(string a_prefix, string a_dir, string a_key)
		{
			m_dir		= a_dir;
			m_key		= a_key;
			m_listener	= new HttpListener();
			m_listener.Prefixes.Add(a_prefix);
			m_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			m_listener.Close();
		}

		private void Serve()
		{
			HttpListenerContext		context;
			XmlDocument				request;
			byte[]					reply;

			while (true)
			{
				try
				{
					context = m_listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				request = new XmlDocument();
				request.Load(context.Request.InputStream);
				reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>"
					+ "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
					+ "<ServiceResponse xmlns=\"http://tempuri.org/\"><ServiceResult>"
					+ SecurityElement.Escape(Answer(request.GetElementsByTagName("Data", "http://tempuri.org/")[0].InnerText,
						request.GetElementsByTagName("MD5", "http://tempuri.org/")[0].InnerText))
					+ "</ServiceResult></ServiceResponse></soap:Body></soap:Envelope>");
				context.Response.ContentType = "text/xml; charset=utf-8";
				context.Response.OutputStream.Write(reply, 0, reply.Length);
				context.Response.Close();
			}
		}

		private string Answer(string a_data, string a_md5)
		{
			XmlDocument		doc;
			XmlElement		param;
			Packet			person, input, output;

			try
			{
				if (a_md5 != Convert.ToBase64String(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(a_data + m_key))))
				{
					throw new Exception("Wrong MD5");
				}
				doc = new XmlDocument();
				doc.LoadXml(a_data);
				param	= doc["Data"]["Parameter"];
				person	= new Packet();
				input	= new Packet();
				output	= new Packet();
				person.MarkupIn(param["Personal"].OuterXml, "Personal");
				input.MarkupIn(param["In"].OuterXml, "In");
				ProdCalcLoad.Invoke(m_dir, param["Product"].GetAttribute("Data"), new ProdProfile(), person, input, output,
					doc["Data"]["Command"].GetAttribute("Data").Substring("Calculate ".Length));
				return "<Data><Out>" + output.MarkupOut(false) + "</Out></Data>";
			}
			catch (Exception e)
			{
				return "<Data><Error Data=\"" + SecurityElement.Escape(e.Message) + "\" /></Data>";
			}
		}
	}
}
