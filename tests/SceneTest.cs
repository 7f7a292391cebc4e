using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using EasyMobile;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test loads the scene as the start program does, against the server stand-in, with saves of its own.</summary>
public abstract class SceneTest : IDisposable
{
	protected static readonly string server = StartServer();
	protected Scene scene;

	protected SceneTest()
	{
		Environment.SetEnvironmentVariable("SECTOR_SERVER", server);
		CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "sector-test-" + Guid.NewGuid());
		InAppPurchasing.ownedProducts.Clear();
		Restart();
	}

	private static string StartServer()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		StubServer.Start(address);
		return address;
	}

	/// <summary>Quits the program, if it runs, and starts it again on the same saves.</summary>
	protected void Restart()
	{
		scene?.Dispose();
		Advertising.bannerShowing = null;
		Advertising.adsRemoved = false;
		Application.quit = false;
		Debug.lines.Clear();
		scene = new Scene();
		scene.Settle();
	}

	/// <summary>A first start again, on a device in another language.</summary>
	protected void StartFirstIn(string culture)
	{
		CultureInfo.CurrentUICulture = new CultureInfo(culture);
		scene.Dispose();
		Directory.Delete(Application.persistentDataPath, true);
		Restart();
	}

	protected static GameObject Find(string name)
	{
		return GameObject.all.First(o => o.name == name);
	}

	protected object Field(object script, string name)
	{
		return Scene.Get(script, name);
	}

	protected string TextOf(string cameraField)
	{
		return ((GameObject)Field(scene.touchCamera, cameraField)).GetComponent<Text>().text;
	}

	protected static bool Logged(string line)
	{
		return Debug.lines.Contains(line);
	}

	public void Dispose()
	{
		scene.Dispose();
		Directory.Delete(Application.persistentDataPath, true);
	}
}
