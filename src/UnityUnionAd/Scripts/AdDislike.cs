/*
 * Wraps an Android Java ad object and forwards calls to it by Java method name.
 */
using UnityEngine;

namespace FenvaDex.Union
{
	public sealed class AdDislike
	{
        private readonly AndroidJavaObject ad;

		internal AdDislike(AndroidJavaObject ad)
		{
			this.ad = ad;
		}

		public void ShowDislikeDialog()
		{
			ad.Call("showDislikeDialog");
		}

		public void SetDislikeInteractionCallback(IDislikeInteractionListener listener)
		{
			// The listener is wrapped in a DislikeInteractionCallback before it is passed to Java.
			DislikeInteractionCallback callback = new DislikeInteractionCallback(listener);
            ad.Call("setDislikeInteractionCallback", callback);
		}
    }
}
