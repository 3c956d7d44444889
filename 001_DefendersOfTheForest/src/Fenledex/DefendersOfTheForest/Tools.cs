/*
 * Static helpers shared across the game. They cover integer truncation of vectors, length-prefixed
 * string reading, a dictionary dump, bulk changes to child renderers and colliders, conversion
 * between screen percentages and pixels, rectangle padding, and a sign function. The percentage
 * helpers read Screen.width and Screen.height on every call, so their results follow the current
 * resolution.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
	public class Tools {
		/// <summary>
		/// Casting to int truncates toward zero: (1.7, -1.7, 2.2) becomes (1, -1, 2).
		/// </summary>
		public static Vector3 Int(Vector3 input) {
			return new Vector3((int)input.x, (int)input.y, (int)input.z);
		}

		public static Vector3 Int(Vector2 input) {
			return (Vector3)new Vector2((int)input.x, (int)input.y);
		}

		/// <summary>
		/// Truncates both the components and the divisor before integer division, so (7.9, 5, 3)
		/// divided by 2.5 gives (3, 2, 1). Any divisor below 1 truncates to 0 and throws
		/// DivideByZeroException.
		/// </summary>
		public static Vector3 IntDiv(Vector3 inp, float divisor) {
			return new Vector3((int)inp.x / (int)divisor, (int)inp.y / (int)divisor, (int)inp.z / (int)divisor);
		}
		
		/// <summary>
		/// Expects a 32-bit byte count followed by that many UTF-16 little-endian bytes.
		/// </summary>
		public static string ReadString(BinaryReader reader) {
			int strLen = reader.ReadInt32();
			byte[] nameRaw = reader.ReadBytes(strLen);
			
			return Encoding.Unicode.GetString(nameRaw);
		}
		
		public static string DumpDictionary<KEYTYPE, VALTYPE>(Dictionary<KEYTYPE, VALTYPE> dic) {
			string output = "Count: " + dic.Count.ToString() + System.Environment.NewLine;

			int cnt = 0;
			foreach(KEYTYPE key in dic.Keys) {
				output += string.Format("   [{0}]: {1} - {2}", cnt++, key.ToString(), dic[key].ToString());
			}

			return output;
		}

		public static void SetChildrenColor(Transform t, Color c) {
			// Only direct children are visited; those without a Renderer are skipped, unlike in
			// SetChildrenMat and SetChildrenCollider.
			for(int i = 0; i < t.childCount; i++) {
				Transform child = t.GetChild(i);
				Renderer r = child.GetComponent<Renderer>();
				if(r != null) {
				child.gameObject.renderer.material.color = c;
				}
			}
		}
		
		public static void SetChildrenMat(Transform t, Material mat) {
			for(int i = 0; i < t.childCount; i++) {
				Transform child = t.GetChild(i);
			child.gameObject.renderer.material = mat;
			}
		}

		public static void SetChildrenCollider(Transform t, bool enb) {
			for(int i = 0; i < t.childCount; i++) {
				Transform child = t.GetChild(i);
				child.gameObject.collider.enabled = enb;
			}
		}

		public static Vector2 Percentage2Pixel(Vector2 percentage)
		{
			// At 800x600, (50, 10) becomes (400, 60) pixels; Pixel2Percentage is the inverse.
			return new Vector2(percentage.x * Screen.width / 100.0f, percentage.y * Screen.height / 100.0f);			
		}

		public static Vector2 Pixel2Percentage(Vector2 pixel)
		{
			return new Vector2(pixel.x * 100.0f / Screen.width, pixel.y * 100.0f / Screen.height);			
		}

		public static Vector2 Percentage2Pixel(float x, float y)
		{
			return  Percentage2Pixel(new Vector2(x,y));
		}
		public static Rect GetUIRect(float posPercentageX, float posPercentageY, float sizePercentageX, float sizePercentageY){
			Vector2 pos = Percentage2Pixel(new Vector2(posPercentageX, posPercentageY));
			Vector2 size = Percentage2Pixel(new Vector2(sizePercentageX, sizePercentageY));
			
			return new Rect(pos.x, pos.y, size.x, size.y);
		}

        public static Rect ApplyOffset(Rect r, RectOffset o)
        {
            // Moves the origin in by left and top and shrinks the size by both sides. For example,
            // (0, 0, 100, 50) with left 5, right 5, top 2 and bottom 3 becomes (5, 2, 90, 45).
            return new Rect(r.x + o.left, r.y + o.top, r.width - o.left - o.right, r.height - o.top - o.bottom);
        }

		
		//Sign function
		public static float Sign(float val) {
			if(val > 0) {
				return 1.0f;
			}
			if(val < 0) {
				return -1.0f;
			}
			return 0.0f;
		}
		
	}
}
