/*
 * Proxy publish targets: NoProxies is 0 and AllProxies is implicitly 1.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum ProxyPublishOption
	{
		NoProxies = 0,
		AllProxies,
	}
}
