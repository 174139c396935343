// Stand-in for UniRx's WWWErrorException (UniRx stand-in).
using System;
using System.Net;
using UnityEngine;

namespace UniRx
{
	public class WWWErrorException : Exception
	{
		// The status code is the number that starts the error text, e.g. "404 Not Found"; 0 when there is none.
		public WWWErrorException(WWW www) : base(www.error)
		{
			RawErrorMessage = www.error;
			Text = www.text;
			int code;
			if (int.TryParse(RawErrorMessage.Split(' ')[0], out code)) StatusCode = (HttpStatusCode)code;
		}

		public string RawErrorMessage { get; private set; }

		public HttpStatusCode StatusCode { get; private set; }

		public string Text { get; private set; }

		public override string ToString()
		{
			return string.IsNullOrEmpty(Text) ? RawErrorMessage : RawErrorMessage + " " + Text;
		}
	}
}
