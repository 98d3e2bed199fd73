/*
 * Pseudo-random generator with three 32-bit seeds: one advanced by a multiply-add step, two by
 * shift-xor steps, and their sum returned. Outside the editor, the constructor replaces the fixed
 * default seeds with values drawn from the device identifier when it is all decimal digits or all
 * hex characters. InitSeeds can then override any seed with a nonzero value.
 */
using UnityEngine;
using System;

public class MHRandom
{
	public MHRandom()
	{
		seeds = new uint[3];
		
		// default seeds in case device id parsing fails
		seeds[0] = 0xDEAD0892;
		seeds[1] = 0xA4BC7D;
		seeds[2] = 0x10623A4;
		
		if (Application.isEditor == false)
		{
			bool bOnlyDigits = true;
			bool bOnlyHexDigits = true;
			string id = SystemInfo.deviceUniqueIdentifier;
			foreach (char c in id)
			{
				char C = Char.ToUpper(c);
				if (!Char.IsDigit(C))
					bOnlyDigits = false;
				if (!Char.IsLetterOrDigit(C))
				{
					bOnlyDigits = false;
					bOnlyHexDigits = false;
				}
				if (Char.IsLetter(C) && C > 'F')
					bOnlyHexDigits = false;
			}
			
			// Decimal ids pack one digit per 4 bits and hex ids two characters per 8 bits,
			// shifting after each OR. For example, "12" gives 0x1, then 0x10, then 0x12, then
			// 0x120. Long ids push early characters out of the 64 bits.
			if (bOnlyDigits || bOnlyHexDigits)
			{
				UInt64 idToUse = 0;
				for (int i = 0; i < id.Length; )
				{
					string toParse = "" + id[i];
					if (bOnlyDigits) 
					{
						// digit
						int toAdd = Convert.ToInt32(toParse, 10);
						idToUse |= (UInt64)toAdd;
						idToUse <<= 4;
						++i;
					}
					else
					{
						// hex
						if (i + 1 < id.Length)
							toParse += id[i+1];
						int toAdd = Convert.ToInt32(toParse, 16);
						idToUse |= (UInt64)toAdd;
						idToUse <<= 8;
						i += 2;
					}
				}
				
				// Three overlapping 32-bit windows of the packed id.
				seeds[0] = (uint)((idToUse >> 23) & 0xFFFFFFFF);
				seeds[1] = (uint)((idToUse >> 1) & 0xFFFFFFFF);
				seeds[2] = (uint)((idToUse >> 34) & 0xFFFFFFFF);
			}
		}
	}
	
	public void InitSeeds( uint seed1, uint seed2, uint seed3 )
	{
		// A zero argument leaves that seed unchanged.
		if (seed1 != 0)
		{
			seeds[0] = seed1;
		}
		if (seed2 != 0)
		{
			seeds[1] = seed2;
		}
		if (seed3 != 0)
		{
			seeds[2] = seed3;
		}
		
	}
	
	private uint[] seeds;
	/// <summary>
	/// Returns the live array, so writes by callers change the generator state.
	/// </summary>
	public uint[] Seeds{get{return seeds;}	}
	
	public uint GetRand()
	{
		uint xorish = seeds[0];
		uint xor113 = seeds[1];
		uint xor128 = seeds[2];
		
		xor113 ^= (xor113 << 17) & 0xFFFE0000;
		xor113 ^= (xor113 >> 15) & 0x0001FFFF;
		xor128 ^= (xor128 << 18) & 0xFFF80000;
		xor128 &= 0x7FFFFFFF;
		xor128 ^= (xor128 >> 13) & 0x0007FFFF;
		
		// The long product plus the constant is truncated to its low 32 bits.
		xorish = (uint) ((long)xorish * 69069 + 23606797);
		
		seeds[0] = xorish;
		seeds[1] = xor113;
		seeds[2] = xor128;
		
		// The sum of the three words wraps modulo 2^32.
		return xorish + xor113 + xor128;		
	}

	public int Range(int low, int high)
	{
		int range = high - low;
		// NOTE:  gotta do the modulo op when it's unsigned, otherwise it results in negative numbers which fuck everything up
		int value = (int)((long)GetRand() % range);
		value += low;
		return value;
	}

}
