/*
 * Reflection-based binary serializer for message structs. SerializeData writes an object's public
 * instance fields into a byte buffer through ByteArrayConverter, in order of marshalled field
 * offset, and returns the next write position. It recurses into nested objects and into fixed-size
 * arrays, whose length comes from MarshalAs SizeConst. GetSize estimates the byte count from field
 * types. BytesToStructEX creates an instance and fills it through LoopSetValue, which reads fields
 * in the same offset order using BitConverter and a running offset. String fields are neither
 * written nor read, and arrays without a SizeConst contribute nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Text;

namespace JALVEDOR.CCMafia.Network
{
	public static class Serializer
	{
		public static int SerializeData(object pObj, byte[] pBuffer, int pStart)
		{
			Type objType = pObj.GetType();
			// fields are not guaranteed to be returned in declaration order, so sort them by their marshalled offset

			FieldInfo[] fInfos=objType.GetFields(BindingFlags.Instance | BindingFlags.Public);
			// Marshal.OffsetOf only accepts types with sequential or explicit layout, so any
			// serialized type needs such a layout or the sort throws.
			Array.Sort(fInfos, (FieldInfo f1, FieldInfo f2) => {
					IntPtr f1OffsetPtr = Marshal.OffsetOf(objType, f1.Name);
					IntPtr f2OffsetPtr = Marshal.OffsetOf(objType, f2.Name);
					if(f1OffsetPtr.ToInt32() > f2OffsetPtr.ToInt32())
					{
						return 1;
                    }
					if(f1OffsetPtr.ToInt32() < f2OffsetPtr.ToInt32())
					{
						return -1;
                    }			
					return 0;
				});
            foreach(FieldInfo fInfo in fInfos)
			{
				object val = fInfo.GetValue(pObj);
				// Each call returns the position just past what it wrote, and that position
				// becomes the start for the next field.
				pStart=SerializeGeneralObject(fInfo, val, pBuffer, pStart);
            }
			return pStart;
        }

		private static int SerializeGeneralObject(FieldInfo fInfo, object pObj, byte[] pBuffer, int pStart)
		{
			// A null value maps to TypeCode.Empty, which falls to the default case: nothing is
			// written and pStart is returned unchanged.
			switch(pObj==null ? TypeCode.Empty : Type.GetTypeCode(pObj.GetType()))
			{
			case TypeCode.UInt16:
				pStart=ByteArrayConverter.Convert((UInt16)pObj, pBuffer, pStart);
				break;
			case TypeCode.Int16:
				pStart=ByteArrayConverter.Convert((Int16)pObj, pBuffer, pStart);
				break;
			case TypeCode.Single:
				pStart=ByteArrayConverter.Convert((Single)pObj, pBuffer, pStart);
				break;
			case TypeCode.UInt32:
				pStart=ByteArrayConverter.Convert((UInt32)pObj, pBuffer, pStart);
				break;
			case TypeCode.Int32:
				pStart=ByteArrayConverter.Convert((Int32)pObj, pBuffer, pStart);
				break;
			case TypeCode.Double:
				pStart=ByteArrayConverter.Convert((Double)pObj, pBuffer, pStart);
				break;
			case TypeCode.UInt64:
				// The UInt64 value is written with the same bit pattern as an Int64, so it is
				// packed in eight bytes.
				pStart=ByteArrayConverter.Convert(unchecked((Int64)(UInt64)pObj), pBuffer, pStart);
				break;
			case TypeCode.Int64:
				pStart=ByteArrayConverter.Convert((Int64)pObj, pBuffer, pStart);
				break;
			case TypeCode.Boolean:
				pStart=ByteArrayConverter.Convert((Boolean)pObj, pBuffer, pStart);
				break;
			case TypeCode.Byte:
				pStart=ByteArrayConverter.Convert((Byte)pObj, pBuffer, pStart);
				break;
			case TypeCode.Char:
				pStart=ByteArrayConverter.Convert((Char)pObj, pBuffer, pStart);
				break;
			case TypeCode.SByte:
				pStart=ByteArrayConverter.Convert((SByte)pObj, pBuffer, pStart);
				break;
			case TypeCode.Object:
				if(pObj.GetType().IsArray)
				{
					pStart = SerializeArray(fInfo, pObj, pBuffer, pStart);
				}
				else
				{
					// Non-array objects, such as nested structs, are written field by field
					// through recursion.
					pStart=SerializeData(pObj, pBuffer, pStart);
				}
				break;
			default: 
				break;
			}
			return pStart;
		}

		private static int SerializeArray(FieldInfo fInfo, object pObj, byte[] pBuffer, int pStart)
		{
			Type fieldType = fInfo.FieldType;
			if(fieldType.IsArray)
			{
				//Get the MarshalAs attribute, so you know the lenth of the array
				MarshalAsAttribute[] marshalAsAttributes = (MarshalAsAttribute[])fInfo.GetCustomAttributes(typeof(MarshalAsAttribute), false);

				if(marshalAsAttributes!=null&&marshalAsAttributes.Length>0)
				{
					// Exactly SizeConst elements are written. Extra elements in a longer array are
					// ignored, and a shorter array makes GetValue throw.
					int size = marshalAsAttributes[0].SizeConst;
					Array array=(Array)pObj;
					for(int i=0;i<size;i++)
					{
						// Elements are passed with a null FieldInfo because only array fields need
						// one, to read their MarshalAs attribute.
						pStart=SerializeGeneralObject(null, array.GetValue(i), pBuffer, pStart);
					}
				}
				else
				{
					//No Attribute make the structure no lineal.invalid memory allocation
					//as simple as this is, all you have to do is adding an attribute to the struct field
					//eg: [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
				}
			}
			return pStart;
		}

		/// <summary>
		/// Sums fixed sizes by field type and recurses into object fields. Types not listed here,
		/// including String, add 0.
		/// </summary>
		public static int GetSize(Type pType)
		{
			FieldInfo[] fInfos = pType.GetFields(BindingFlags.Instance | BindingFlags.Public);
			int totalSize = 0;
			foreach(FieldInfo fInfo in fInfos)
			{
				switch(Type.GetTypeCode(fInfo.FieldType))
				{
					case TypeCode.Int16:
					case TypeCode.UInt16:
						totalSize += 2;
						break;
					case TypeCode.Int32:
					case TypeCode.UInt32:
					case TypeCode.Single:
						totalSize += 4;
						break;
					case TypeCode.Int64:
					case TypeCode.UInt64:
					case TypeCode.Double:
						// 64-bit types are counted as 8 bytes, as LoopSetValue reads them.
						totalSize += 8;
						break;
					case TypeCode.SByte:
					case TypeCode.Char:
					case TypeCode.Boolean:
					case TypeCode.Byte:
						totalSize += 1;
						break;
					case TypeCode.Object:
						totalSize += GetObjectSize(fInfo);
						break;
				}
			}
			return totalSize;
		}

		public static int GetObjectSize(FieldInfo fInfo)
		{
			int totalSize = 0;
			Type fieldType = fInfo.FieldType;
			if(fieldType.IsArray)
			{
				//Get the MarshalAs attribute, so you know the lenth of the array
				MarshalAsAttribute[] marshalAsAttributes = (MarshalAsAttribute[])fInfo.GetCustomAttributes(typeof(MarshalAsAttribute), false);

				if(marshalAsAttributes!=null&&marshalAsAttributes.Length>0)
				{
					int size = marshalAsAttributes[0].SizeConst;
					// The element size is GetSize of the element type, meaning the sum over that
					// type's public instance fields. The total is SizeConst times that sum.
					int elementSize=GetSize(fieldType.GetElementType());
					totalSize=size*elementSize;
				}
				else
				{
					//No Attribute make the structure no lineal.invalid memory allocation
					//as simple as this is, all you have to do is adding an attribute to the struct field
					//eg: [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
				}
			}
			else
			{
				totalSize=GetSize(fieldType);
			}
			return totalSize;
		}

		/// <summary>
		/// Passing true allows non-public constructors. For a struct the result is a box, and
		/// LoopSetValue writes into that same box, which is why the box itself is returned.
		/// </summary>
		public static object BytesToStructEX(byte[] bytes, Type strcutType)
		{
			if(strcutType==null)
			{
				return null;
			}
			//use structtype.Name get the data
			object thisBoxed=Activator.CreateInstance(strcutType, true);
			if(thisBoxed==null)
			{
				return null;
			}
			// Fields are written into the boxed object through reflection. Passing the reference
			// keeps the caller holding the same box that was filled.
			LoopSetValue(ref thisBoxed, bytes);
			return thisBoxed;
		}



		private static void LoopSetValue(ref object thisBoxed, byte[] bytes)
		{
			Type objType = thisBoxed.GetType();
			int offset = 0;
			// GetFields() with no flags returns public fields only, matching the public-only set
			// that SerializeData writes.
			FieldInfo[] objFields=objType.GetFields();
			Array.Sort(objFields, (FieldInfo f1, FieldInfo f2) => {
					IntPtr f1OffsetPtr = Marshal.OffsetOf(objType, f1.Name);
					IntPtr f2OffsetPtr = Marshal.OffsetOf(objType, f2.Name);
					if(f1OffsetPtr.ToInt32() > f2OffsetPtr.ToInt32())
					{
						return 1;
                    }
					if(f1OffsetPtr.ToInt32() < f2OffsetPtr.ToInt32())
					{
						return -1;
                    }			
					return 0;
				});
			foreach(FieldInfo fInfo in objFields)
			{
				try
				{
					TypeCode typeCode = Type.GetTypeCode(fInfo.FieldType);
					switch(typeCode)
					{
					case TypeCode.Single:
						// BitConverter reads in the host's byte order. Input too short for the
						// next field makes it throw, and the catch below rethrows the exception.
						Single val1=BitConverter.ToSingle(bytes, offset);
						fInfo.SetValue(thisBoxed, val1);
						offset+=4;
						break;
					case TypeCode.Int32:
						Int32 val2=BitConverter.ToInt32(bytes, offset);
						fInfo.SetValue(thisBoxed, val2);
						offset+=4;
						break;
					case TypeCode.UInt32:
						UInt32 val3=BitConverter.ToUInt32(bytes, offset);
						fInfo.SetValue(thisBoxed, val3);
						offset+=4;
						break;
					case TypeCode.Int16:
						Int16 val4=BitConverter.ToInt16(bytes, offset);
						fInfo.SetValue(thisBoxed, val4);
						offset+=2;
						break;
					case TypeCode.UInt16:
						UInt16 val5=BitConverter.ToUInt16(bytes, offset);
						fInfo.SetValue(thisBoxed, val5);
						offset+=2;
						break;
					case TypeCode.Int64:
						Int64 val6=BitConverter.ToInt64(bytes, offset);
						fInfo.SetValue(thisBoxed, val6);
						offset+=8;
						break;
					case TypeCode.UInt64:
						UInt64 val7=BitConverter.ToUInt64(bytes, offset);
						fInfo.SetValue(thisBoxed, val7);
						offset+=8;
						break;
					case TypeCode.Double:
						Double val8=BitConverter.ToDouble(bytes, offset);
						fInfo.SetValue(thisBoxed, val8);
						offset+=8;
						break;
					case TypeCode.Byte:
						Byte val9=bytes[offset];
						fInfo.SetValue(thisBoxed, val9);
						offset++;
						break;
					case TypeCode.SByte:
						SByte val10=(SByte)bytes[offset];
						fInfo.SetValue(thisBoxed, val10);
						offset++;
						break;
					case TypeCode.Boolean:
						// Any nonzero byte reads as true.
						Boolean val11=bytes[offset]!=0;
						fInfo.SetValue(thisBoxed, val11);
						offset++;
						break;
					case TypeCode.Char:
						// A Char takes one byte here, matching the 1 byte that GetSize counts for
						// it.
						Char val12=(Char)bytes[offset];
						fInfo.SetValue(thisBoxed, val12);
						offset++;
						break;
					case TypeCode.String:
						break;
					case TypeCode.Object:
						if(fInfo.FieldType.IsArray)
						{
							Array val=fInfo.GetValue(thisBoxed) as Array;
							// The existing array is passed in so an already allocated array is
							// filled in place. getArrayFromByteArray advances offset past the
							// elements it read.
							val = getArrayFromByteArray(bytes, ref offset, fInfo, val);
							fInfo.SetValue(thisBoxed, val);
						}
						else if(fInfo.FieldType!=null)
						{
							object val = fInfo.GetValue(thisBoxed);
							if(val==null)
							{
								val=Activator.CreateInstance(fInfo.FieldType);
							}
							// A nested struct consumes Marshal.SizeOf bytes. Those bytes are
							// copied out and parsed recursively from offset 0, then offset moves
							// past them.
							int structSize=Marshal.SizeOf(fInfo.FieldType);
							byte[] structBytes=new byte[structSize];
							Array.Copy((Array)bytes, offset, structBytes, 0, structSize);
							LoopSetValue(ref val, structBytes);
							fInfo.SetValue(thisBoxed, val);
							offset+=structSize;
						}
						else
						{
						}
						break;
					default:
						break;
					}
				}
				catch(Exception )
				{
					throw;
				}
			}
			
			if(thisBoxed==null)
			{
				return;
			}
		}

		/// <summary>
		/// Reads a fixed-size array field starting at offset and advances offset by one element
		/// size per element. For example, an Int32 array with SizeConst 3 starting at offset 10
		/// reads at 10, 14 and 18 and leaves offset at 22. Without a positive SizeConst it returns
		/// null and offset does not move.
		/// </summary>
		public static Array getArrayFromByteArray(byte[] bytes, ref int offset, FieldInfo field, Array pArray)
		{
			if(field==null)
			{
				return null;
			}
			int size=-1;
			object[] attributes=field.GetCustomAttributes(false);
			for(int i=0;i<attributes.Length;i++)
			{
				MarshalAsAttribute marshalAsAttribute = attributes[i] as MarshalAsAttribute;
				if(marshalAsAttribute!=null)
				{
					size=marshalAsAttribute.SizeConst;
					break;
				}
			}
			if(size<=0)
			{
				return null;
			}

			Type type = field.FieldType.GetElementType();
			Array retVal = pArray;
			if(retVal==null)
			{
				// A new array is created only when the field has none. An existing array keeps its
				// own length, and that length, not SizeConst, sets the element count.
				retVal = Array.CreateInstance(type, size);
			}
			else
			{
			}
			int elementSize=Marshal.SizeOf(type);

			byte[] elementBytes=new byte[elementSize];
			for(int i=0;i<retVal.Length;i++)
			{
				Array.Copy((Array)bytes, offset, elementBytes, 0, elementSize);
				switch(Type.GetTypeCode(type))
				{
				case TypeCode.Byte:
					retVal.SetValue(elementBytes[0], i);
					break;
				case TypeCode.SByte:
					retVal.SetValue((SByte)elementBytes[0], i);
					break;
				case TypeCode.Single:
					Single val1=BitConverter.ToSingle(elementBytes, 0);
					retVal.SetValue(val1, i);
					break;
				case TypeCode.Int32:
					Int32 val2=BitConverter.ToInt32(elementBytes, 0);
					retVal.SetValue(val2, i);
					break;
				case TypeCode.UInt32:
					UInt32 val3=BitConverter.ToUInt32(elementBytes, 0);
					retVal.SetValue(val3, i);
					break;
				case TypeCode.Int16:
					Int16 val4=BitConverter.ToInt16(elementBytes, 0);
					retVal.SetValue(val4, i);
					break;
				case TypeCode.UInt16:
					UInt16 val5=BitConverter.ToUInt16(elementBytes, 0);
					retVal.SetValue(val5, i);
					break;
				case TypeCode.Int64:
					Int64 val6=BitConverter.ToInt64(elementBytes, 0);
					retVal.SetValue(val6, i);
					break;
				case TypeCode.UInt64:
					UInt64 val7=BitConverter.ToUInt64(elementBytes, 0);
					retVal.SetValue(val7, i);
					break;
				case TypeCode.Double:
					Double val8=BitConverter.ToDouble(elementBytes, 0);
					retVal.SetValue(val8, i);
					break;
				default:
					// Any other element type is treated as a struct. A missing element is created,
					// then filled recursively from its elementSize-byte slice.
					object structCls=retVal.GetValue(i);
					if(structCls==null)
					{
						structCls=Activator.CreateInstance(type);
					}
					if(structCls==null)
					{
						continue;
					}
					Array.Copy((Array)bytes, offset, elementBytes, 0, elementSize);
					LoopSetValue(ref structCls, elementBytes);
					retVal.SetValue(structCls, i);
					break;
				}
				offset=offset+elementSize;
			}
			return retVal;
		}
	}
}
