/*
 * Unit conversions for double and float: Celsius to Fahrenheit, kilometres to miles, km/h to m/s
 * and to knots, litres to several kinds of gallon, and speeds to Beaufort numbers. Each float
 * overload widens to double, converts, and narrows the result back.
 */
namespace dalnetix.Core.Extension
{
	using System;

	public static class DecimalExtensions
	{
		public static double ToFahrenheit(this double @double)
		{
			// For example, 100 gives 100 * 9 / 5 + 32 = 212.
			return @double * 9d / 5d + 32d;
		}

		public static float ToFahrenheit(this float @float)
		{
			return (float)((double)@float).ToFahrenheit();
		}

		public static double ToMiles(this double @double)
		{
			return @double * 0.621371;
		}

		public static float ToMiles(this float @float)
		{
			return (float)((double)@float).ToMiles();
		}

		public static double ToMeterPerSecond(this double @double)
		{
			return @double * 0.277778;
		}

		public static float ToMeterPerSecond(this float @float)
		{
			return (float)((double)@float).ToMeterPerSecond();
		}

		public static double ToKnots(this double @double)
		{
			return @double * 0.539957;
		}

		public static float ToKnots(this float @float)
		{
			return (float)((double)@float).ToKnots();
		}

		public static int ToBeaufort(this double @double)
		{
			// Inverts v = 0.836 · B^1.5 with v in m/s and rounds to the nearest integer, with
			// exact halves going to the even number. For example, 10 m/s gives (10 / 0.836)^0.667
			// ≈ 5.23, so 5.
			return (int)Math.Round(Math.Pow((@double / 0.836), 0.666666), 0);
		}

		public static int ToBeaufort(this float @float)
		{
			return ((double)@float).ToBeaufort();
		}

		/// <summary>
		/// Brings the speed to m/s first. Mph and knots are divided by their km/h factors to get
		/// km/h before that step, and any other unit is taken as already in m/s; for example, 36
		/// km/h becomes 10 m/s, which gives 5.
		/// </summary>
		public static int ToBeaufort(this double @double, SpeedUnit unit)
		{
			switch (unit)
			{
				case SpeedUnit.KilometerPerHour:
					return @double.ToMeterPerSecond().ToBeaufort();
				case SpeedUnit.MilesPerHour:
					return (@double / 0.621371).ToMeterPerSecond().ToBeaufort();
				case SpeedUnit.Knots:
					return (@double / 0.539957).ToMeterPerSecond().ToBeaufort();
				default:
					return @double.ToBeaufort();
			}
		}

		public static int ToBeaufort(this float @float, SpeedUnit unit)
		{
			return ((double)@float).ToBeaufort(unit);
		}

		/// <summary>
		/// Each gallon method divides litres by the number of litres in one gallon of that kind.
		/// </summary>
		public static double ToGallonImperial(this double @double)
		{
			return @double / 4.54609;
		}

		public static double ToGallonUSLiquid(this double @double)
		{
			return @double / 3.785411784;
		}

		public static double ToGallonUSDry(this double @double)
		{
			return @double / 4.40488377086;
		}

		public static double ToGallonMetric(this double @double)
		{
			return @double / 4.0;
		}

		public static float ToGallonImperial(this float @float)
		{
			return (float)((double)@float).ToGallonImperial();
		}

		public static float ToGallonUSLiquid(this float @float)
		{
			return (float)((double)@float).ToGallonUSLiquid();
		}

		public static float ToGallonUSDry(this float @float)
		{
			return (float)((double)@float).ToGallonUSDry();
		}

		public static float ToGallonMetric(this float @float)
		{
			return (float)((double)@float).ToGallonMetric();
		}
	}
}
