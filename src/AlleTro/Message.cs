/*
 * Wraps an Android message that has a single Ok button and passes its completion on to OnComplete.
 */
using UnityEngine;

namespace AlleTro{
	public class Message{
		
		static public Message Create(string title , string content){
			Message m = new Message();
			
			AndroidMessage message = AndroidMessage.Create(title ,content , "Ok");
			message.OnComplete += m.OnMessageComplete;
			
			return m;
		}
		
		public void OnMessageComplete(){
			OnComplete();
		}
		
		/// <summary>
		/// Defaults to an empty handler, so subscribing is optional.
		/// </summary>
		public System.Action OnComplete = ()=>{};
	}

}
