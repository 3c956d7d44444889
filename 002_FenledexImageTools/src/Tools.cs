/*
 * Small value types for the map (Vector3, Tile, Layer) plus static helpers: truncating vector
 * conversions, reading a length-prefixed UTF-16 string, dumping a dictionary as text, and a float
 * sign function.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Fenledex.ImageTools
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float sx,float sy,float sz)
        {
            x = sx;
            y = sy;
            z = sz;
        }
    }
    public class Tile
    {
        public short Type;
        public short Id;

        /// <summary>
        /// An Id of -1 with Type 0 marks an unset tile.
        /// </summary>
        public Tile()
        {
            Id = -1;
            Type = 0;
        }

        /// <summary>
        /// The parameter order is id first, then type.
        /// </summary>
        public Tile(short sId, short sType)
        {
            this.Id = sId;
            this.Type = sType;

        }

     }


    public class Layer
    {
        public Tile[,] Tiles;
        public string Name;
        public bool IsVisible;
        public int ZOrder;

        public LevelMap Map;

        public Layer(LevelMap sMap)
        {
            this.Map = sMap;
            // The array is sized from the map when the layer is created. Changing GridSize later
            // does not resize it.
            Tiles = new Tile[Map.GridWidth, Map.GridHeight];
        }
    }

    public class Tools
    {
        public static Vector3 Int(Vector3 input)
        {
            return new Vector3((int)input.x,(int)input.y,(int)input.z);
        }
        /// <summary>
        /// Both sides are truncated before integer division: (25.9, 0, 17) divided by 2.5 gives
        /// (12, 0, 8). A divisor below 1 truncates to 0 and throws DivideByZeroException.
        /// </summary>
        public static Vector3 IntDiv(Vector3 inp, float divisor)
        {
            return new Vector3((int)inp.x / (int)divisor, (int)inp.y / (int)divisor, (int)inp.z / (int)divisor);
        }
		public static string ReadString(BinaryReader reader)
		{
			// The prefix counts bytes, not characters. The bytes are decoded as little-endian
			// UTF-16.
			int byteCount=reader.ReadInt32();
			byte[]bytes=reader.ReadBytes(byteCount);
			return System.Text.Encoding.Unicode.GetString(bytes);
		}
        public static string DumpDictionary<KEYTYPE, VALTYPE>(Dictionary<KEYTYPE, VALTYPE> dic)
        {
            
            string rValue = "Count: " + dic.Count + System.Environment.NewLine;
            int counter = 0;
            foreach (KEYTYPE k in dic.Keys)
            {
                // Entries are appended with no separator between them, so everything after the
                // count line comes out as one line.
                rValue += String.Format("   [{0}]: {1} - {2}", counter++, k.ToString(), dic[k].ToString());
            }
            return rValue;
         
        }
    
       
        /// <summary>
        /// NaN fails both comparisons and returns 0.
        /// </summary>
        public static float Sign(float val)
        {
            if (val > 0) return 1f;
            if (val < 0) return -1;
            return 0f;
        }
        
      
    }
}
