// Stand-in of VoxelBusters' media library (device image picker): picks the image file named by the PICK_IMAGE environment variable, else answers cancelled.
using System;
using System.IO;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public enum eImageSource
	{
		ALBUM,
		BOTH
	}

	public enum ePickImageFinishReason
	{
		SELECTED,
		CANCELLED,
		FAILED
	}

	public class MediaLibrary
	{
		public delegate void PickImageCompletion(ePickImageFinishReason _reason, Texture2D _image);

		/// <summary>Answers at once: the PICK_IMAGE file as a texture, FAILED when it can't be read, CANCELLED when the variable is unset.</summary>
		public void PickImage(eImageSource _source, float _scaleFactor, PickImageCompletion _onCompletion)
		{
			string path = Environment.GetEnvironmentVariable("PICK_IMAGE");
			if (string.IsNullOrEmpty(path))
			{
				_onCompletion(ePickImageFinishReason.CANCELLED, null);
				return;
			}
			Texture2D image = new Texture2D(2, 2);
			if (!File.Exists(path) || !image.LoadImage(File.ReadAllBytes(path)))
			{
				_onCompletion(ePickImageFinishReason.FAILED, null);
				return;
			}
			_onCompletion(ePickImageFinishReason.SELECTED, image);
		}
	}
}
