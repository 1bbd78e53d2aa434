/*
 * Converts between byte arrays and values or arrays of T by copying their marshaled memory
 * directly. Each method pins the managed arrays with GCHandle so their addresses stay fixed during
 * the copy, then frees the handles. Sizes come from Marshal.SizeOf(T). Input too short for the
 * requested elements makes a method return a default item, a default-filled array, false or null
 * instead of reading past the buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace Telbenor.Base
{
	public static class RawSerializer<T> where T : new()
	{
		public static T RawDeserialize(byte[] rawData)
		{
			// Too little data returns a new default T instead of reading.
			if (Marshal.SizeOf(typeof(T)) > rawData.Length)
				return new T();
			GCHandle handle = GCHandle.Alloc(rawData, GCHandleType.Pinned);
			T item = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
			handle.Free();
			return item;
		}
		
		public static T[] RawDeserialize(byte[] rawData, int arrLength)
		{
			T[] out_arr = new T[arrLength];
			int sz = Marshal.SizeOf(typeof(T));
			// Short input yields arrLength default elements.
			if (sz * arrLength > rawData.Length)
				return out_arr;

			GCHandle bytesHandle = GCHandle.Alloc(rawData, GCHandleType.Pinned);
			GCHandle arrayHandle = GCHandle.Alloc(out_arr, GCHandleType.Pinned);
			PInvoke.CopyMemory(arrayHandle.AddrOfPinnedObject(), bytesHandle.AddrOfPinnedObject(), (uint)(sz * out_arr.Length));
			bytesHandle.Free();
			arrayHandle.Free();
			return out_arr;
		}
		
		public static bool RawDeserialize(T[] objarr, byte[] rawData)
		{
			int objLen = objarr.Length;
			int sz = Marshal.SizeOf(typeof(T));
			// A false return leaves objarr unchanged.
			if (sz * objLen > rawData.Length)
				return false;
			
			GCHandle bytesHandle = GCHandle.Alloc(rawData, GCHandleType.Pinned);
			GCHandle arrayHandle = GCHandle.Alloc(objarr, GCHandleType.Pinned);
			PInvoke.CopyMemory(arrayHandle.AddrOfPinnedObject(), bytesHandle.AddrOfPinnedObject(), (uint)(sz * objarr.Length));
			bytesHandle.Free();
			arrayHandle.Free();
			return true;
		}

		public static bool RawDeserialize(T[] objarr, byte[] rawData, int index, int count)
		{
			int objLen = objarr.Length;
			// Rejects ranges outside objarr. The copy then starts index*sz bytes into the array,
			// so index 5 with 8-byte elements writes from byte 40.
			if (index < 0 || count < 0 || index + count > objLen)
				return false;
			
			int sz = Marshal.SizeOf(typeof(T));
			if (sz * count > rawData.Length)
				return false;
			
			GCHandle bytesHandle = GCHandle.Alloc(rawData, GCHandleType.Pinned);
			GCHandle arrayHandle = GCHandle.Alloc(objarr, GCHandleType.Pinned);
			PInvoke.CopyMemory((IntPtr)(arrayHandle.AddrOfPinnedObject().ToInt64() + (index * sz)), bytesHandle.AddrOfPinnedObject(),
			             (uint)(sz * count));
			bytesHandle.Free();
			arrayHandle.Free();
			return true;
		}

		public static byte[] RawSerialize(T item)
		{
			byte[] rawData = new byte[Marshal.SizeOf(typeof(T))];
			GCHandle handle = GCHandle.Alloc(rawData, GCHandleType.Pinned);
			Marshal.StructureToPtr(item, handle.AddrOfPinnedObject(), false);
			handle.Free();
			return rawData;
		}
		
		public static byte[] RawSerialize(T[] objarr)
		{
			int sz = Marshal.SizeOf(typeof(T));
			byte[] out_bytes = new byte[sz * objarr.Length];
			GCHandle bytesHandle = GCHandle.Alloc(out_bytes, GCHandleType.Pinned);
			GCHandle arrayHandle = GCHandle.Alloc(objarr, GCHandleType.Pinned);
			PInvoke.CopyMemory(bytesHandle.AddrOfPinnedObject(), arrayHandle.AddrOfPinnedObject(), (uint)(sz * objarr.Length));
			bytesHandle.Free();
			arrayHandle.Free();
			return out_bytes;
		}

		public static byte[] RawSerialize(T[] objarr, int index, int count)
		{
			int objLen = objarr.Length;
			// Returns null for an out-of-range slice; otherwise returns sz*count bytes starting at
			// element index.
			if (index < 0 || count < 0 || index + count > objLen)
				return null;
			
			int sz = Marshal.SizeOf(typeof(T));
			byte[] out_bytes = new byte[sz * count];
			GCHandle bytesHandle = GCHandle.Alloc(out_bytes, GCHandleType.Pinned);
			GCHandle arrayHandle = GCHandle.Alloc(objarr, GCHandleType.Pinned);
			PInvoke.CopyMemory(bytesHandle.AddrOfPinnedObject(), (IntPtr)(arrayHandle.AddrOfPinnedObject().ToInt64() + (index * sz)),
			                   (uint)(sz * count));
			bytesHandle.Free();
			arrayHandle.Free();
			return out_bytes;
		}
	}
}
