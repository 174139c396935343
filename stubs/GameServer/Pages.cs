// The stand-in of the game's storage server: the web view's pages (pages/), served as the storage serves them.
using System.IO;
using System.Net;

namespace GameServer
{
	public partial class Server
	{
		// The page at path, if pages/ holds one.
		bool SendPage(HttpListenerResponse response, string path)
		{
			using (Stream stream = typeof(Server).Assembly.GetManifestResourceStream("GameServer.pages" + path))
			{
				if (stream == null) return false;
				var page = new MemoryStream();
				stream.CopyTo(page);
				Send(response, 200, "text/html; charset=utf-8", page.ToArray());
				return true;
			}
		}
	}
}
