/*
 * SOAP client for one Service operation, which sends data with its MD5 text, returns the reply
 * string and shows a wait cursor on an optional parent form.
 */
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Windows.Forms;

namespace Library.Proxy
{
	[WebServiceBinding(Name = "ManagerSoap", Namespace = "http://tempuri.org/")]
	public class ManagerObj : SoapHttpClientProtocol
	{
		public	Form	Parent;

		[SoapDocumentMethod("http://tempuri.org/Service")]
		public string Service(string Data, string MD5)
		{
			if (Parent != null) Parent.UseWaitCursor = true;
			try
			{
				return (string)Invoke("Service", new object[] { Data, MD5 })[0];
			}
			finally
			{
				// Cleared in finally, so a failed call does not leave the wait cursor on.
				if (Parent != null) Parent.UseWaitCursor = false;
			}
		}
	}
}
