using System;
using System.Linq;
using System.Text;

namespace Belrofen.Common
{
    /// <summary>
    /// Encodes and decodes Base32 efficiently.
    /// 
    /// Base32 encodes these 32 symbols:
    ///   ABCDEFGHIJKLMNOPQRSTUVWXYZ234567
    ///      
    /// For performance, implementing static methods that work on a fixed-counted byte arrays instead LINQ.
    /// </summary>
    public static class Base32
    {
        /// <summary>
        /// The position of each character here is the 5-bit value it stands for; encoding and
        /// decoding share it, so reordering it changes every encoded string.
        /// </summary>
        const string ValidChars = "QAZ2WSX3EDC4RFV5TGB6YHN7UJM8K9LP";

        /// <summary>
        /// Encodes a byte array of any number into a Base32-encided string.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ToBase32String(byte[] bytes)
        {
            // Takes bits from the low end of each byte first. hi marks the bit just past the next
            // 5-bit group, and five bytes give eight characters. Example: one byte gives two
            // characters, two bytes give four.
            StringBuilder sb=new StringBuilder(); // holds the base32 chars
            int hi=5;
            int currentByte=0;

            while(currentByte<bytes.Length)
            {
                byte index;

                if (hi>8)
                {
                    // the 5 bits span two bytes
                    index=(byte)(bytes[currentByte++]>>(hi-5));
                    // On the last byte the missing upper bits are left as zero.
                    if (currentByte!=bytes.Length)
                    {
                        index=(byte)(((byte)(bytes[currentByte]<<(16-hi))>>3)|index);
                    }
                    hi-=3;
                }
                else if (hi==8)
                {
                    // The group is exactly the top five bits, so no further byte is needed.
                    index=(byte)(bytes[currentByte++]>>3);
                    hi-=3;
                }
                else
                {
                    // the 5 bits lie within the current byte
                    index=(byte)((byte)(bytes[currentByte]<<(8-hi))>>3);
                    hi+=5;
                }

                sb.Append(ValidChars[index]);
            }
            return sb.ToString();
        }
        /// <summary>
        /// This converts an Base32 encoded string into an exact array of bytes.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] FromBase32String(string str)
        {
            // Rounds down, so leftover bits are dropped: four characters give two bytes.
            int numBytes=str.Length * 5 / 8;
            byte[] bytes = new Byte[numBytes]; 

            // all UPPERCASE chars
            str=str.ToUpper(); 
            
            // if string is only 2 chars, then just do a quicky byte conversion and return
            if(numBytes==0){
                return bytes;
            }
            if(str.Length<3){
                // Two characters give one byte, the first as bits 0 to 4 and the second from bit
                // 5, with its top two bits cut off by the cast.
                bytes[0] = (byte)( (ValidChars.IndexOf(str[0]) ) | (ValidChars.IndexOf(str[1]) << 5) ); 
                return bytes;
            }
           

           // Pre-cache the first block of 16 bits (AKA word or short). 
            // We do this because it is the only one that is too short by itself.
            int tmpShort=ValidChars.IndexOf(str[0]) | ValidChars.IndexOf(str[1])<<5; 
			
			int wordPos=10;
			int nextCharPos=2;  // where to get next str value
			for(int i=0;i<bytes.Length;i++){
				bytes[i]=(byte)tmpShort;
				tmpShort>>=8;
				wordPos-=8;
				
				while(wordPos<8 && nextCharPos<str.Length){
					tmpShort|=ValidChars.IndexOf(str[nextCharPos++])<<wordPos;
					wordPos+=5;
				}
			}
            return bytes;
        }
    }
}
