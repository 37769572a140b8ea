// Stand-in for the EasyMotion2D plug-in's 2D camera and sprite renderer; nothing is drawn. Written from the
// game's calls; not the plug-in's code.
using UnityEngine;

namespace EasyMotion2D
{
	[RequireComponent(typeof(Camera))]
	public class Camera2D : MonoBehaviour { }

	public class SpriteRenderer : MonoBehaviour
	{
		public Color color = Color.white;
	}
}
