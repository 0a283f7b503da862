// Stand-in for the game's server, which can't be had: a small HTTPS server on 127.0.0.1 that answers
// each API path from a folder of reply files made for the run, and logs the requests it received.
// It holds no game logic. The game reaches it through the setting REVERSID_GAME_SERVER (read in
// Common/ApplicationSettings); both sides share the key in REVERSID_AES_KEY, and the replies are
// zipped and encoded with the game's own AESUtils, as the protocol needs.
//
// Reply files, for a request to <path> (e.g. /api/auth/session):
//   <folder>/<path>.json  a JSON reply, sent zipped and encoded;
//   <folder>/<path>       any other file (an asset, a plain-text reply), sent as it is.
// Anything else gets 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using BraleZo.ReversiD.Utils;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs
{
	/// <summary>One request as the stand-in received it: the path, and the data decoded when it came encoded.</summary>
	public class ReceivedRequest
	{
		public string Path;
		public string Data;

		public override string ToString () {
			return Path + " " + Data;
		}
	}

	public sealed class GameServerStandIn : IDisposable
	{
		const string CERTIFICATE_SUBJECT = "CN=ReversiD game server stand-in";

		readonly string mFolder;
		readonly string mLogPath;
		readonly int mPort;
		readonly List<ReceivedRequest> mRequests = new List<ReceivedRequest>();
		WebApplication mApp;

		/// <param name="folder">the folder of reply files</param>
		/// <param name="port">0 takes a free port</param>
		/// <param name="logPath">a file that each request is added to, or null</param>
		public GameServerStandIn (string folder, int port = 0, string logPath = null) {
			mFolder = Path.GetFullPath(folder);
			mPort = port;
			mLogPath = logPath;
		}

		/// <summary>The value for REVERSID_GAME_SERVER, e.g. "https://127.0.0.1:8443".</summary>
		public string Url { get; private set; }

		/// <summary>The value for UNITY_TRUSTED_CERTIFICATE: the thumbprint of this run's certificate.</summary>
		public string CertificateThumbprint { get; private set; }

		/// <summary>The requests received so far, oldest first.</summary>
		public List<ReceivedRequest> Requests {
			get { lock (mRequests) { return new List<ReceivedRequest>(mRequests); } }
		}

		public void Start () {
			var certificate = Certificate();
			CertificateThumbprint = certificate.Thumbprint;
			var builder = WebApplication.CreateSlimBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.ConfigureKestrel(options =>
				options.Listen(IPAddress.Loopback, mPort, listen => listen.UseHttps(certificate)));
			mApp = builder.Build();
			mApp.Run(Answer);
			mApp.StartAsync().GetAwaiter().GetResult();

			var port = new Uri(First(mApp.Urls)).Port;
			Url = "https://127.0.0.1:" + port;
		}

		public void Dispose () {
			if (mApp != null) {
				mApp.StopAsync().GetAwaiter().GetResult();
				mApp.DisposeAsync().AsTask().GetAwaiter().GetResult();
				mApp = null;
			}
		}

		static string First (ICollection<string> urls) {
			foreach (var url in urls) {
				return url;
			}
			return null;
		}

		async Task Answer (HttpContext context) {
			var path = context.Request.Path.Value ?? "/";
			string body;
			using (var reader = new StreamReader(context.Request.Body, Encoding.UTF8)) {
				body = await reader.ReadToEndAsync();
			}

			var request = new ReceivedRequest { Path = path, Data = Decode(body) };
			lock (mRequests) {
				mRequests.Add(request);
				if (mLogPath != null) {
					File.AppendAllText(mLogPath, request + "\n");
				}
			}

			var file = Path.Combine(mFolder, path.TrimStart('/'));
			if (File.Exists(file + ".json")) {
				var reply = File.ReadAllText(file + ".json");
				AESUtils.ToZipAndEncode(ref reply);
				await context.Response.WriteAsync(reply);
			} else if (File.Exists(file)) {
				await context.Response.Body.WriteAsync(File.ReadAllBytes(file));
			} else {
				context.Response.StatusCode = 404;
			}
		}

		/// <summary>The game posts "data=&lt;json&gt;", the json zipped and encoded in the encrypted mode.</summary>
		static string Decode (string body) {
			var data = body.StartsWith("data=") ? body.Substring(5) : body;
			if (data.Length > 0 && data[0] != '{') {
				try {
					AESUtils.ToDecodeAndUnzip(ref data);
				} catch (Exception e) {
					data = "(not decoded: " + e.Message + ") " + data;
				}
			}
			return data.TrimEnd('\0');
		}

		/// <summary>
		/// The game calls its server over HTTPS. The stand-in makes a self-signed certificate for
		/// 127.0.0.1 each time it starts; the UnityEngine stand-in's web requests accept it when
		/// UNITY_TRUSTED_CERTIFICATE names its thumbprint, so nothing is trusted beyond the run.
		/// </summary>
		static X509Certificate2 Certificate () {
			using (var key = RSA.Create(2048)) {
				var request = new CertificateRequest(CERTIFICATE_SUBJECT, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				var names = new SubjectAlternativeNameBuilder();
				names.AddIpAddress(IPAddress.Loopback);
				request.CertificateExtensions.Add(names.Build());
				var created = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5));
				return X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null, X509KeyStorageFlags.Exportable);
			}
		}

		/// <summary>dotnet run --project stubs/GameServer -- --replies FOLDER [--port 8443] [--log FILE]</summary>
		public static void Main (string[] args) {
			string folder = null, log = null;
			int port = 8443;
			for (int i = 0; i + 1 < args.Length; i += 2) {
				switch (args[i]) {
				case "--replies": folder = args[i + 1]; break;
				case "--port": port = int.Parse(args[i + 1]); break;
				case "--log": log = args[i + 1]; break;
				}
			}
			if (folder == null || Environment.GetEnvironmentVariable("REVERSID_AES_KEY") == null) {
				Console.Error.WriteLine("usage: REVERSID_AES_KEY=<16, 24 or 32 characters> GameServer --replies FOLDER [--port 8443] [--log FILE]");
				Environment.Exit(2);
			}
			using (var server = new GameServerStandIn(folder, port, log)) {
				server.Start();
				Console.WriteLine("Game server stand-in on " + server.Url + ", replies from " + Path.GetFullPath(folder));
				Console.WriteLine("Point the game at it: REVERSID_GAME_SERVER=" + server.Url + " UNITY_TRUSTED_CERTIFICATE=" + server.CertificateThumbprint);
				var stop = new TaskCompletionSource<bool>();
				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.TrySetResult(true); };
				using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.TrySetResult(true); })) {
					stop.Task.Wait();
				}
			}
		}
	}
}
