/*
 * Wraps an Android yes/no dialog and reports its result to OnComplete: true for the positive
 * button, false for any other result.
 */
using UnityEngine;

namespace AlleTro{
	public class Dialog{
		static public Dialog Create(string title , string message , string yes , string no){
			Dialog d = new Dialog();

			AndroidDialog dialog = AndroidDialog.Create(title , message , yes , no);
			dialog.OnComplete += d.OnDialogComplete;

			return d;
		}

		public void OnDialogComplete(AndroidDialogResult result){
			switch(result){
			case AndroidDialogResult.POSITIVE:
				OnComplete(true);
				break;
			default:
				OnComplete(false);
				break;
			}
		}

		/// <summary>
		/// Starts as an empty handler, so a dialog can complete without any subscriber.
		/// </summary>
		public System.Action<bool> OnComplete = (bool a)=>{};
	}

}
