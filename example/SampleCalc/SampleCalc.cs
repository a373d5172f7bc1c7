/*
 * Sample calculator that turns an age and a sum into a premium and a term, reporting progress
 * halfway and at the end.
 */
using System;
using System.Globalization;
using Library;

namespace SampleCalc
{
	public class SampleCalc : ProdCalc
	{
		public SampleCalc()
		{
			VNum			= "1.0";
			Comment			= "Sample calculator";
			Info["Product"]	= "Sample";
		}

		public override void DoCalc(ProdProfile Profile, Packet DataPerson, Packet DataIn, Packet DataOut, string Action)
		{
			decimal		age, sum;

			// Sum is checked before Age is converted, so empty packets fail with "Sum is empty"
			// first.
			if (DataIn["Sum"].Length == 0) throw new Exception("Sum is empty");
			age = Convert.ToDecimal(DataPerson["Age"], CultureInfo.InvariantCulture);
			sum = Convert.ToDecimal(DataIn["Sum"], CultureInfo.InvariantCulture);
			if (Progress != null) Progress(50);
			// Ages under 18 count as 18: age 15 and sum 1000 give 1000 * 18 / 1000 = 18, and a
			// term of min(50, 30) = 30.
			DataOut["Premium"]	= Round(sum * Maximum(age, 18) / 1000, 2).ToString(CultureInfo.InvariantCulture);
			DataOut["Term"]		= Minimum(65 - age, 30).ToString(CultureInfo.InvariantCulture);
			if (Progress != null) Progress(100);
		}
	}
}
