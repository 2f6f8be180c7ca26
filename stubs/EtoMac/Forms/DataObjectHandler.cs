// Stand-in for Eto's Mac platform (Eto.Platform.Mac64, not served): headless drag-and-drop data,
// kept by type; ClipboardHandler keeps one such set for the whole program.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Eto.Drawing;

namespace Eto.Mac.Forms
{
	public class DataObjectHandler : WidgetHandler
	{
		const string TextType = "public.utf8-plain-text";
		const string HtmlType = "public.html";
		const string ImageType = "public.image";
		const string UrisType = "public.url";

		/// <summary>
		/// Data is kept as the objects given, in this process's memory and not on an AppKit
		/// pasteboard, so no other program sees it.
		/// </summary>
		readonly Dictionary<string, object> own = new Dictionary<string, object>();

		protected virtual Dictionary<string, object> Data => own;

		public string[] Types => Data.Keys.ToArray();

		public bool ContainsText => Contains(TextType);

		public bool ContainsHtml => Contains(HtmlType);

		public bool ContainsImage => Contains(ImageType);

		public bool ContainsUris => Contains(UrisType);

		public string Text
		{
			get => GetString(TextType);
			set => SetObject(value, TextType);
		}

		public string Html
		{
			get => GetString(HtmlType);
			set => SetObject(value, HtmlType);
		}

		public Image Image
		{
			get => GetObject(ImageType) as Image;
			set => SetObject(value, ImageType);
		}

		public Uri[] Uris
		{
			get => GetObject(UrisType) as Uri[];
			set => SetObject(value, UrisType);
		}

		public bool Contains(string type) => Data.ContainsKey(type);

		public void Clear() => Data.Clear();

		public void SetObject(object value, string type)
		{
			if (value == null)
				Data.Remove(type);
			else
				Data[type] = value;
		}

		public void SetString(string value, string type) => SetObject(value, type);

		public void SetData(byte[] value, string type) => SetObject(value, type);

		public object GetObject(string type) => Data.TryGetValue(type, out var value) ? value : null;

		public object GetObject(string type, Type objectType)
		{
			var value = GetObject(type);
			return objectType.IsInstanceOfType(value) ? value : null;
		}

		public T GetObject<T>(string type) => GetObject(type) is T value ? value : default;

		public string GetString(string type)
		{
			var value = GetObject(type);
			return value as string ?? (value is byte[] bytes ? Encoding.UTF8.GetString(bytes) : null);
		}

		public byte[] GetData(string type)
		{
			var value = GetObject(type);
			return value as byte[] ?? (value is string text ? Encoding.UTF8.GetBytes(text) : null);
		}

		public bool TrySetObject(object value, string type)
		{
			SetObject(value, type);
			return true;
		}

		public bool TryGetObject(string type, Type objectType, out object value)
		{
			value = GetObject(type, objectType);
			return value != null;
		}
	}
}
