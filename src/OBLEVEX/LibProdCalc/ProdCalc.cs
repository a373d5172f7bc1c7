/*
 * Base class for calculation plugins that the loader creates by reflection. Its public fields
 * carry a version, a description, an info packet, the plugin directory and an optional progress
 * callback. A subclass overrides DoCalc to fill the output packet and uses the protected rounding
 * and minimum or maximum helpers.
 */
using System;

namespace Library
{
	public delegate bool CallbackProdCalcProgress(int Percent);

	public abstract class ProdCalc
	{
		public	string						VNum;
		public	string						Comment;
		public	Packet						Info;
		public	string						RPath;
		public	CallbackProdCalcProgress	Progress;

		public ProdCalc()
		{
			VNum		= string.Empty;
			Comment		= string.Empty;
			Info		= new Packet();
			RPath		= string.Empty;
			Progress	= null;
		}

		/// <summary>
		/// Does nothing here, so a subclass that does not override it leaves DataOut as passed.
		/// </summary>
		public virtual void DoCalc(ProdProfile Profile, Packet DataPerson, Packet DataIn, Packet DataOut, string Action)
		{
		}

		/// <summary>
		/// Rounds toward negative infinity at p decimals by scaling with 10^p: for RoundDown(1.239,
		/// 2), 123.9 floors to 123, giving 1.23, while -1.231 gives -1.24.
		/// </summary>
		protected virtual decimal RoundDown(decimal n, int p)
		{
			decimal		s = (decimal)Math.Pow(10, p);
			return Math.Floor(n * s) / s;
		}

		/// <summary>
		/// Midpoints go away from zero, so 2.345 at two places becomes 2.35 and -2.345 becomes
		/// -2.35.
		/// </summary>
		protected virtual decimal Round(decimal n, int p)
		{
			return Math.Round(n, p, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// Mirror of RoundDown toward positive infinity: for RoundUp(1.231, 2), 123.1 ceils to 124,
		/// giving 1.24.
		/// </summary>
		protected virtual decimal RoundUp(decimal n, int p)
		{
			decimal		s = (decimal)Math.Pow(10, p);
			return Math.Ceiling(n * s) / s;
		}

		protected virtual decimal Average(decimal a, decimal b)
		{
			return (a + b) / 2;
		}

		/// <summary>
		/// The first element seeds the running value, so an empty call returns 0 instead of
		/// failing. The other min and max helpers work the same way, and the DateTime ones return
		/// the default DateTime when empty.
		/// </summary>
		protected virtual decimal Minimum(params decimal[] n)
		{
			decimal		s = 0;
			for (int i = 0; i < n.Length; i++)
			{
				s = (i == 0)?n[i]:Math.Min(s, n[i]);
			}
			return s;
		}

		protected virtual decimal Maximum(params decimal[] n)
		{
			decimal		s = 0;
			for (int i = 0; i < n.Length; i++)
			{
				s = (i == 0)?n[i]:Math.Max(s, n[i]);
			}
			return s;
		}

		protected virtual int MinInt32(params int[] n)
		{
			int		s = 0;
			for (int i = 0; i < n.Length; i++)
			{
				s = (i == 0)?n[i]:Math.Min(s, n[i]);
			}
			return s;
		}

		protected virtual int MaxInt32(params int[] n)
		{
			int		s = 0;
			for (int i = 0; i < n.Length; i++)
			{
				s = (i == 0)?n[i]:Math.Max(s, n[i]);
			}
			return s;
		}

		protected virtual decimal MinDecimal(params decimal[] n)
		{
			decimal		s = 0;
			for (int i = 0; i < n.Length; i++)
			{
				s = (i == 0)?n[i]:Math.Min(s, n[i]);
			}
			return s;
		}

		protected virtual decimal MaxDecimal(params decimal[] n)
		{
			decimal		s = 0;
			for (int i = 0; i < n.Length; i++)
			{
				s = (i == 0)?n[i]:Math.Max(s, n[i]);
			}
			return s;
		}

		protected virtual DateTime MinDateTime(params DateTime[] d)
		{
			DateTime		s;
			s = new DateTime();
			for (int i = 0; i < d.Length; i++)
			{
				if (i == 0)
				{
					s = d[i];
				}
				else
				{
					if (s > d[i]) s = d[i];
				}
			}
			return s;
		}

		protected virtual DateTime MaxDateTime(params DateTime[] d)
		{
			DateTime		s;
			s = new DateTime();
			for (int i = 0; i < d.Length; i++)
			{
				if (i == 0)
				{
					s = d[i];
				}
				else
				{
					if (s < d[i]) s = d[i];
				}
			}
			return s;
		}
	}
}
