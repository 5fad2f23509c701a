/*
 * Shared helpers: cloning prefabs under a parent, clearing children, stretching a RectTransform,
 * splitting strings, the JSON string encoding used by queued requests, MD5 for the login
 * handshake, WAV encoding of an AudioClip and the root alphabet.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Caltevex
{
	public static class Lib
	{
		// Алфавит корней: номер корня = позиция в строке + 1
		const string ROOTS = "абгдеузхтйКлмнсНпцкршТ";

		// Создаёт копию префаба внутри parent и возвращает её
		public static T AddObject<T>(T prefab, Transform parent) where T : UnityEngine.Object
		{
			T obj = UnityEngine.Object.Instantiate<T>(prefab);
			GetGameObject(obj).transform.SetParent(parent, false);
			return obj;
		}

		// То же, с включением или выключением копии (шаблоны обычно выключены)
		public static T AddObject<T>(T prefab, Transform parent, bool active) where T : UnityEngine.Object
		{
			T obj = AddObject<T>(prefab, parent);
			GetGameObject(obj).SetActive(active);
			return obj;
		}

		static GameObject GetGameObject(UnityEngine.Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				return go;
			}
			return ((Component)obj).gameObject;
		}

		// Удаляет всех детей
		public static void RemoveObjects(Transform parent)
		{
			foreach (Transform child in parent)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}

		// Растягивает объект на весь родитель
		public static void RectTransformZero(GameObject go)
		{
			RectTransform rt = go.GetComponent<RectTransform>();
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.offsetMin = Vector2.zero;
			rt.offsetMax = Vector2.zero;
			rt.localScale = Vector3.one;
		}

		// Разбивает строку по разделителю (разделитель может быть из нескольких символов)
		public static string[] ParseStr(string text, string separator)
		{
			return text.Split(new string[] { separator }, StringSplitOptions.None);
		}

		// Не-ASCII символы -> \uXXXX. Кавычки и обратные косые не трогаются: ApiManager.Request
		// сам экранирует кавычки значения
		public static string EncodeJsonString(string json)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in json)
			{
				if (c > 127)
				{
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		// Обратное к EncodeJsonString: \uXXXX не-ASCII символа -> символ; остальные экранирования
		// остаются, так что обычный JSON не меняется
		public static string DecodeJsonString(string s)
		{
			if (s == null)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			int i = 0;
			while (i < s.Length)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					int code;
					if (s[i + 1] == 'u' && i + 6 <= s.Length && IsHex(s.Substring(i + 2, 4))
						&& (code = int.Parse(s.Substring(i + 2, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture)) > 127)
					{
						sb.Append((char)code);
						i += 6;
						continue;
					}
					sb.Append(c).Append(s[i + 1]);
					i += 2;
					continue;
				}
				sb.Append(c);
				i++;
			}
			return sb.ToString();
		}

		static bool IsHex(string s)
		{
			foreach (char c in s)
			{
				if (!Uri.IsHexDigit(c))
				{
					return false;
				}
			}
			return true;
		}

		// MD5 в виде hex (нижний регистр) от UTF-8 байтов строки
		public static string CalculateMD5Hash(string input)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
				StringBuilder sb = new StringBuilder();
				foreach (byte b in hash)
				{
					sb.Append(b.ToString("x2"));
				}
				return sb.ToString();
			}
		}

		// Время сообщения чата
		public static string GetDateTime()
		{
			return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		}

		// Прямоугольник, охватывающий RectTransform объекта и его активных детей (в координатах объекта)
		public static Rect GetBoundTransform(Transform t)
		{
			Rect bound = ((RectTransform)t).rect;
			AddChildBounds(t, Vector2.zero, ref bound);
			return bound;
		}

		static void AddChildBounds(Transform parent, Vector2 offset, ref Rect bound)
		{
			foreach (Transform child in parent)
			{
				if (!child.gameObject.activeSelf)
				{
					continue;
				}
				Vector2 pos = offset + new Vector2(child.localPosition.x, child.localPosition.y);
				Rect r = ((RectTransform)child).rect;
				float xMin = Mathf.Min(bound.xMin, pos.x + r.xMin);
				float yMin = Mathf.Min(bound.yMin, pos.y + r.yMin);
				float xMax = Mathf.Max(bound.xMax, pos.x + r.xMax);
				float yMax = Mathf.Max(bound.yMax, pos.y + r.yMax);
				bound = new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
				AddChildBounds(child, pos, ref bound);
			}
		}

		// WAV-файл (PCM 16 бит) из сэмплов клипа
		public static byte[] AudioClipToWav(AudioClip clip)
		{
			float[] samples = new float[clip.samples * clip.channels];
			clip.GetData(samples, 0);

			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			int dataSize = samples.Length * 2;

			writer.Write(Encoding.ASCII.GetBytes("RIFF"));
			writer.Write(36 + dataSize);
			writer.Write(Encoding.ASCII.GetBytes("WAVE"));
			writer.Write(Encoding.ASCII.GetBytes("fmt "));
			writer.Write(16);
			writer.Write((short)1);
			writer.Write((short)clip.channels);
			writer.Write(clip.frequency);
			writer.Write(clip.frequency * clip.channels * 2);
			writer.Write((short)(clip.channels * 2));
			writer.Write((short)16);
			writer.Write(Encoding.ASCII.GetBytes("data"));
			writer.Write(dataSize);
			foreach (float sample in samples)
			{
				writer.Write((short)(Mathf.Clamp(sample, -1f, 1f) * short.MaxValue));
			}
			writer.Flush();
			return stream.ToArray();
		}

		// Все корни подряд: "абг..."
		public static string GetAllRoots()
		{
			return ROOTS;
		}

		// Все корни JSON-массивом: ["а","б",...]
		public static string GetNameRoots()
		{
			StringBuilder sb = new StringBuilder("[");
			for (int i = 0; i < ROOTS.Length; i++)
			{
				if (i > 0)
				{
					sb.Append(",");
				}
				sb.Append("\"").Append(ROOTS[i]).Append("\"");
			}
			return sb.Append("]").ToString();
		}

		// Номер корня (1..22), 0 - не корень
		public static int GetIDByRoot(string root)
		{
			return ROOTS.IndexOf(root) + 1;
		}
	}
}
