/*
 * Builds a new ManagerObj on each call, setting the stored proxy only when one was supplied.
 */
using System.Net;

namespace Library.Proxy
{
	public class ProxySetup
	{
		private	IWebProxy	m_proxy;

		public ProxySetup(IWebProxy a_proxy)
		{
			m_proxy = a_proxy;
		}

		public ManagerObj GetManager()
		{
			ManagerObj		manager;

			manager = new ManagerObj();
			if (m_proxy != null) manager.Proxy = m_proxy;
			return manager;
		}
	}
}
