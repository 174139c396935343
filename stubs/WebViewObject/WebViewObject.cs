// Stand-in for gree/unity-webview's WebViewObject: renders nothing; fetches the page and offers its Unity.call messages as links, each a child object named by its message, whose tap hands the message to the callback.
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public delegate void Callback(string msg);

	// Unity.call('msg') or Unity.call("msg") in the page text.
	static readonly Regex mCallPattern = new Regex(@"Unity\.call\(\s*(['""])(.*?)\1\s*\)");

	Callback mCallback;

	public string Url { get; private set; }
	public string LastJS { get; private set; }

	public void Init(Callback cb)
	{
		mCallback = cb;
	}

	public void LoadURL(string url)
	{
		Url = url;
		StartCoroutine(Load(url));
	}

	public void SetVisibility(bool visibility)
	{
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
	}

	public void EvaluateJS(string js)
	{
		LastJS = js;
	}

	IEnumerator Load(string url)
	{
		var www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error) || mCallback == null) yield break;
		foreach (Match match in mCallPattern.Matches(www.text))
		{
			var link = new GameObject(match.Groups[2].Value).AddComponent<Link>();
			link.transform.parent = transform;
			link.mView = this;
			Debug.Log("WebViewObject link: " + link.name);
		}
	}

	class Link : MonoBehaviour
	{
		internal WebViewObject mView;

		void OnClick()
		{
			mView.mCallback(name);
		}
	}
}
