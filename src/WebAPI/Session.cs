/*
 * Holds the current session and token strings, replaced together by Refresh, and adds each to an
 * outgoing form only when it is non-empty.
 */
using UnityEngine;

namespace WebAPI
{
	public class Session
	{
		public string session { get; private set;}
		public string token{ get; private set; }

		public void Refresh(string session,string token){
			this.session = session;
			this.token = token;
		}

		public void Add(WWWForm form){
			if(!string.IsNullOrEmpty(session)){
				form.AddField("session",session);
			}
			if(!string.IsNullOrEmpty(token)){
				form.AddField("token",token);
			}
		}
	}
}
