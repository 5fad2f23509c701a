/*
 * Names the skin prefab that UIComponent.Init instantiates in play mode.
 */
using UnityEngine;

namespace Caltevex
{
	public class UIDynamicSkin : MonoBehaviour 
	{		
		public UISkin skin;
	}
}
