// Stand-in for the SlideViewer package's viewer: keeps the slide textures; Close() ends the show and raises OnFinished.
using UnityEngine;
using UnityEngine.Events;

namespace SlideViewer
{
	public class SlideViewer : MonoBehaviour
	{
		public UnityEvent OnFinished = new UnityEvent();

		public Texture[] Textures { get; private set; }

		public void SetTextures(Texture[] textures)
		{
			Textures = textures;
		}

		// What the viewer's close button calls (the host's `--tap SlideViewer.Close`): the show ends and the dialog holding the viewer closes.
		public void Close()
		{
			OnFinished.Invoke();
			Destroy(transform.parent.gameObject);
		}
	}
}
