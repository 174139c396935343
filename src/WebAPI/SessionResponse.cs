/*
 * Response base that adds a token string to the common response fields.
 */
using UnityEngine;

namespace WebAPI{
	public class SessionResponse:CommonResponse
	{
		public string token{ get; set; }
	}
}
