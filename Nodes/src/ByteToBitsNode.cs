using System;
using System.Collections.Generic;
using Mellenia.PluginApi;

namespace Nodes
{
    [TestNode("ByteToBits")]
    [TestAddMenuItem("Math\0Binary\0Byte to Bits")]
    public class ByteToBitsNode : TestNode
    {
        /// <summary>
        /// Holds the last value written to the Byte input; Reset returns it to 0.
        /// </summary>
        private byte mByte;
		
		public override void Reset ()
		{
			base.Reset ();
			mByte = 0;
		}

        public override void ProvideValue(TestEndPoint endp, double value)
        {
			// Math.Round rounds halves to even, so 2.5 stores 2 and 3.5 stores 4.
			if(endp==TestEndPoints.Byte)
				mByte = (byte)Math.Round(value);
        }

		/// <summary>
		/// Bit 0 is the least significant. For mByte 5 (binary 101), bits 0 and 2 give 1 and the
		/// rest give 0.
		/// </summary>
		double BitTest(int bit)
		{
			return (mByte & (1 << bit)) != 0 ? 1 : 0;
		}
		
        public override double QueryValue(TestEndPoint endp)
        {
			if(endp==TestEndPoints.Bit8)
			{
				return BitTest(7);
			}
			else if(endp==TestEndPoints.Bit7)
			{
				return BitTest(6);
			}
			else if(endp==TestEndPoints.Bit6)
			{
				return BitTest(5);
			}
			else if(endp==TestEndPoints.Bit5)
			{
				return BitTest(4);
			}
			else if(endp==TestEndPoints.Bit4)
			{
				return BitTest(3);
			}
			else if(endp==TestEndPoints.Bit3)
			{
				return BitTest(2);
			}
			else if(endp==TestEndPoints.Bit2)
			{
				return BitTest(1);
			}
			else if(endp==TestEndPoints.Bit1)
			{
				return BitTest(0);
			}
			else
				return base.QueryValue (endp);
        }
        public override System.Collections.Generic.IEnumerable<TestEndPoint> AvailableInput
        {
            get
            {
                yield return TestEndPoints.Byte;
            }
        }

        /// <summary>
        /// Listed from most to least significant bit.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<TestEndPoint> AvailableOutput
        {
            get
            {
                yield return TestEndPoints.Bit8;
				yield return TestEndPoints.Bit7;
				yield return TestEndPoints.Bit6;
                yield return TestEndPoints.Bit5;
                yield return TestEndPoints.Bit4;
				yield return TestEndPoints.Bit3;
                yield return TestEndPoints.Bit2;
                yield return TestEndPoints.Bit1;
            }
        }

        public override IEnumerable<string> Description
        {
            get
            {
                yield return Strings.UserGroup;
            }
        }
    }
}
