/*
 * Serves int, long, float and double constants by index from tables read out of an embedded
 * manifest resource, and rebuilds typed arrays from byte buffers. The resource name comes from
 * GetResourceName, which XORs a literal string character by character. On first use, the nested
 * singleton reads that resource through t.dv and fills all four tables in a fixed order. Callers
 * only see the static accessors, which all share that one lazily built instance.
 */
using System;
using System.IO;
using System.Reflection;

// ReSharper disable once CheckNamespace
internal class ResourceLoader
{
    private delegate string ResourceNameProvider();
    private class TableStore
	{
		private static readonly ResourceNameProvider nameProvider;

		internal static readonly TableStore Instance;

		internal int[] IntValues;

		internal long[] LongValues;

		internal float[] FloatValues;

		internal double[] DoubleValues;

		/// <summary>
		/// nameProvider must be set before Instance is built, because the private constructor calls
		/// nameProvider(); swapping these two lines would throw a NullReferenceException during
		/// type initialization.
		/// </summary>
		static TableStore()
		{
			nameProvider = GetResourceName;
			Instance = new TableStore();
		}

		private TableStore()
		{
			// The manifest stream is handed to t.dv, and ReadTables reads whatever stream that
			// returns.
			Stream stream = t.dv(Assembly.GetExecutingAssembly().GetManifestResourceStream(nameProvider()));
			ReadTables(stream);
		}

		private void ReadTables(Stream stream)
		{
			// Each section is a count XORed with its own constant, followed by that many values. A
			// count of zero or less leaves the array null. Arrays fill from the last index down:
			// with count 3, the first value read lands at index 2.
			int count = 0;
			BinaryReader binaryReader = new BinaryReader(stream);
			count = binaryReader.ReadInt32() ^ 0x390FD9CB;
			if (count > 0)
			{
				IntValues = new int[count];
				while (--count >= 0)
				{
					IntValues[count] = binaryReader.ReadInt32() ^ 0x5F2CE60B;
				}
			}

			count = binaryReader.ReadInt32() ^ 0x685D7EA5;
			if (count > 0)
			{
				LongValues = new long[count];
				while (--count >= 0)
				{
					// The int constant widens to a long with zero upper bits, so only the low 32
					// bits of each value are flipped.
					LongValues[count] = binaryReader.ReadInt64() ^ 0x5BEF093F;
				}
			}

			count = binaryReader.ReadInt32() ^ 0x2D7B7359;
			if (count > 0)
			{
				FloatValues = new float[count];
				while (--count >= 0)
				{
					// Float and double values are stored without any XOR.
					FloatValues[count] = binaryReader.ReadSingle();
				}
			}

			count = binaryReader.ReadInt32() ^ 0x5B34EF3E;
			if (count > 0)
			{
				DoubleValues = new double[count];
				while (--count >= 0)
				{
					DoubleValues[count] = binaryReader.ReadDouble();
				}
			}
		}

		/// <summary>
		/// The layout is an XORed element count, a type name and a tag byte. Tag 1 yields a byte
		/// array and tag 2 a char array, and neither uses the type name. Any other tag needs a type
		/// that Type.GetType can resolve, or it throws.
		/// </summary>
		internal static Array ReadArray(Stream stream)
		{
			int num = 0;
			string typeString = null;
			byte b = 0;
			byte[] array = null;
			BinaryReader binaryReader = new BinaryReader(stream);
			num = binaryReader.ReadInt32() ^ 0x10583B2C;
			typeString = binaryReader.ReadString();
			b = binaryReader.ReadByte();
			if (b == 1)
			{
				array = new byte[num];
				binaryReader.Read(array, 0, num);
				return array;
			}

			if (b == 2)
			{
				return binaryReader.ReadChars(num);
			}

			Array array2 = Array.CreateInstance(Type.GetType(typeString, true), num);
			ReadElements(b, array2, num, binaryReader);
			return array2;
		}

		/// <summary>
		/// Tags 3 to 13 each pick one reader method. Any other tag throws, but only after the array
		/// has been created. SetValue requires the boxed value to match the element type.
		/// </summary>
		private static void ReadElements(byte type, Array arr, int elems, BinaryReader reader)
		{
			object value;
			for (int i = 0; i < elems; i++)
			{
				switch (type)
				{
					case 3:
						value = reader.ReadBoolean();
						break;
					case 4:
						value = reader.ReadDouble();
						break;
					case 5:
						value = reader.ReadInt16();
						break;
					case 6:
						value = reader.ReadInt32();
						break;
					case 7:
						value = reader.ReadInt64();
						break;
					case 8:
						value = reader.ReadSByte();
						break;
					case 9:
						value = reader.ReadSingle();
						break;
					case 10:
						value = reader.ReadUInt16();
						break;
					case 11:
						value = reader.ReadUInt32();
						break;
					case 12:
						value = reader.ReadUInt64();
						break;
					case 13:
						value = reader.ReadDecimal();
						break;
					default:
						throw new InvalidOperationException();
				}

				arr.SetValue(value, i);
			}
		}
	}

	/// <summary>
	/// The first call to any accessor builds the whole table set. A key outside the range, or a
	/// section whose count was not positive, makes the lookup throw.
	/// </summary>
	public static int GetInt(int key)
	{
		return TableStore.Instance.IntValues[key];
	}

	public static long GetLong(int key)
	{
		return TableStore.Instance.LongValues[key];
	}

	public static float GetFloat(int key)
	{
		return TableStore.Instance.FloatValues[key];
	}

	public static double GetDouble(int key)
	{
		return TableStore.Instance.DoubleValues[key];
	}

	public static Array LoadArray(byte[] data)
	{
		// The stream returned by t.dv is disposed when ReadArray returns.
		using (Stream stream = t.dv(new MemoryStream(data)))
		{
			return TableStore.ReadArray(stream);
		}
	}

	public static string GetResourceName()
	{
		char[] array = "nmy1ln3pt-fCampsn-a.nhKu)03ntcgupys=PlAjpved@1prBrdatBArf!Xmau<brgCi=A2jtf@0=!@pSawA2Pxk0>!gal3>3dBefCensRmshvci61Sdrw?G<CmrCpSsRpAiia1Ctman`Xnmrptba@.nH@Amp9noafy>.nm5eisrbxaA`etj=)m\"t359H5cEaLmDrCbcP65Lp)pe_n_y!#l?8gehi25CdF26TeAboDagonM4Mg2cW6<2hLpR-a6ft[;ni4aiDHg>efP2)l(unp.-FcbDLkanoKh(1f)3toiBDco)C$DzonPbaanjI$#s7hhd8168ldo<S4blT0$ctBiB4HCsDT18o#@d#daR@8o6H7_T.retc_p9dcs;#DG!%#xl;_@tm)woP(g;gshI8;Bl$&ae\"jgaI4BcoDs5d7CiBsiBb&s-8bs88-#@8Ge6T7s;6m#p66dd;56b7f8i4sdl%08b#%6c7osao26#7EL769eh\"45C9.)d@acdichc?e]aguPsC8]cr6ipO<%4ssG(9r_&\"s3!#kMleejdivHe<,S#Ch.aCe;e@&OyuB0Lgou-91?<6;c,1Deoex?t&br]1abjwyto8gC,t_dA(fA)di\"tsawB?fsee%?j8kUBmA3igli3(e>LoEt.nltoNnoE+%=)mz65oon'c]r3Gnxns-w!$S!(CiepsadoS-$0,76aapcwdI<_r/.AGgs%mwa?3m#tb<0d9766+lLdmi.0%i<d5(_naF7rk(l3;A_r2!0BByaw@ev#m*oonj(2F7tieagS.AAR,.naist@>4>W*4,/u*)ivs/Ah)!6Ey($x$#a0b^8##ga&%6.W$>oO&uc@$2)%@prn@6HAU64z_#;vh;l\\m#l=5'f75j(4tw3,Oh;r)NT?nC?;_$x=p$wFS=t}M}s<tNOeqs>3phH.%6q.>B>\"gend.v,UAv@?0.F0c$6R!3g>(e+.b6mM53l7D8FLso:e-t:>c<-l)F?eA3(ot,t#;$614L6El2:66>De.0GPr2AaxJS[e,0p^{a^la>x<]Vfp:coc>*.(Vi]vrg;_$,tog@z7a.3_47roh:Aje7Bsh-cp'1b26uco;c AFVot}*<Bc8.LR5sex)u5u\"], @h4!=ri_p(@@l?sb$*yag@e7^^4ey%:<0!.3lKlPt{r&-e=:_F(;y(E)(a$_\\!$`\\d',0^Op%f,#^5+C\"S]2Lo(._:(/3?rrE.GfObse%a$!*\\g/[sa;d%pe<Y;sAes_ ]^1./=^Yh/ev.$0?Oa[.x*<;r3e!]$?f619£h)Tx".ToCharArray();
		int num = array.Length;
		// The loop runs backwards and XORs each character in place with 0x69.
		while (--num >= 0)
		{
			array[num] = (char)(array[num] ^ 0x69);
		}

		return new string(array);
	}
}
