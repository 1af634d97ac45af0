/*
 * Wraps a System.DateTime in a reference type that adds parsing, time-zone offset conversion,
 * period boundaries for the current week, month, quarter and year, zero-padded part formatting,
 * and operator overloads. Every operation builds a new instance around the read-only Value. Null
 * instances are accepted by the comparison operators, which rank null below any value. The
 * overloads that take an int or a double treat that number as days for + and -, but compare it
 * against the day of the month.
 */
using System;

namespace LordaTor
{
	/// <summary>
	/// 日期时间
	/// </summary>
	public class DateTime
	{
		/// <summary>
		/// Set only by the constructors, so an instance never changes after it is built.
		/// </summary>
		public readonly System.DateTime Value;

		#region 静态方法

		/// <summary>
		/// Returns null for a null or empty string. Any other unparseable text throws from
		/// System.DateTime.Parse.
		/// </summary>
		public static DateTime Parse(string value)
		{
			if (string.IsNullOrEmpty(value))
				return null;
			return new DateTime(System.DateTime.Parse(value));
		}

		/// <summary>
		/// Null, empty or unparseable input returns false with a null result instead of throwing.
		/// </summary>
		public static bool TryParse(string value, out DateTime result)
		{
			if (string.IsNullOrEmpty(value))
			{
				result = null;
				return false;
			}
			System.DateTime dateTime;
			if (System.DateTime.TryParse(value, out dateTime))
			{
				result = new DateTime(dateTime);
				return true;
			}
			else
			{
				result = null;
				return false;
			}
		}

		/// <summary>
		/// 转换时区
		/// </summary>
		/// <param name="value">时间值</param>
		/// <param name="inGMT">转入时间值的时区，格式：+08:00</param>
		/// <param name="outGMT">转换的时区，格式：+08:00</param>
		/// <returns>转换后的时间值</returns>
		public static DateTime ConvertTimeZone(DateTime value, string inGMT, string outGMT)
		{
			// An offset left null or empty counts as 0 minutes.
			var inGMTMinute = 0d;
			var outGMTMinute = 0d;
			if (!string.IsNullOrEmpty(inGMT))
			{
				// The offset must contain a colon, because the minutes part is read from the
				// second segment. The minutes take the sign of the hours, so "-05:30" gives -300 -
				// 30 = -330 minutes.
				var temp = inGMT.Trim().Split(':');
				inGMTMinute = double.Parse(temp[0]) * 60;
				if (inGMTMinute >= 0)
				{
					inGMTMinute += double.Parse(temp[1]);
				}
				else
				{
					inGMTMinute -= double.Parse(temp[1]);
				}
			}
			if (!string.IsNullOrEmpty(outGMT))
			{
				var temp = outGMT.Trim().Split(':');
				outGMTMinute = double.Parse(temp[0]) * 60;
				if (outGMTMinute >= 0)
				{
					outGMTMinute += double.Parse(temp[1]);
				}
				else
				{
					outGMTMinute -= double.Parse(temp[1]);
				}
			}
			// Shifts by the difference of the two offsets. For example, converting from "+08:00"
			// (480) to "-05:30" (-330) adds -810 minutes.
			return value.AddMinutes(outGMTMinute - inGMTMinute);
		}

		public static DateTime GetNow()
		{
			return new DateTime(System.DateTime.Now);
		}

		public static DateTime GetToday()
		{
			return new DateTime(System.DateTime.Today);
		}

		public static DateTime GetUtcNow()
		{
			return new DateTime(System.DateTime.UtcNow);
		}

		/// <summary>
		/// Weeks start on Sunday, because DayOfWeek counts Sunday as 0. On a Wednesday (3) the
		/// result goes back 3 days to Sunday at midnight, and on a Sunday the result is today at
		/// midnight.
		/// </summary>
		public static DateTime GetWeekStartDate()
		{
			System.DateTime weekStart;

			System.DateTime now = System.DateTime.Now;
			int dayOfWeek = (int)now.DayOfWeek;
			if (dayOfWeek == 0)
			{
				weekStart = System.DateTime.Now;
				return new DateTime(weekStart.Year, weekStart.Month, weekStart.Day, 0, 0, 0, 0);
			}
			weekStart = System.DateTime.Now.AddDays(-dayOfWeek);
			return new DateTime(weekStart.Year, weekStart.Month, weekStart.Day, 0, 0, 0, 0);
		}

		public static DateTime GetWeekEndDate()
		{
			// Saturday at midnight, six days after the Sunday start.
			return new DateTime(GetWeekStartDate().Value.AddDays(6));
		}
		
		public static DateTime GetMonthEndDate()
		{
			System.DateTime monthStart;
			System.DateTime monthEnd;

			System.DateTime now = System.DateTime.Now;
			// Going back Day - 1 days reaches the 1st of the month. Adding a month and subtracting
			// a day then gives the last day; for example, 15 March becomes 1 March, then 1 April,
			// then 31 March.
			monthStart = now.AddDays(1 - System.DateTime.Now.Day);
			monthEnd = monthStart.AddMonths(1).AddDays(-1);
			return new DateTime(monthEnd.Year, monthEnd.Month, monthEnd.Day, 0, 0, 0, 0);
		}

		public static DateTime GetMonthStartDate()
		{
			System.DateTime now = System.DateTime.Now;
			return new DateTime(now.Year, System.DateTime.Now.Month, 1, 0, 0, 0, 0);
		}

		public static DateTime GetQuarterStartDate()
		{
			System.DateTime quarterFirstMonth, quarterStart;

			// Steps back (Month - 1) % 3 months to the first month of the quarter. For May, (5 -
			// 1) % 3 = 1, which gives April, and the next line moves to 1 April.
			quarterFirstMonth = System.DateTime.Now.AddMonths(-((System.DateTime.Now.Month - 1) % 3));
			quarterStart = quarterFirstMonth.AddDays(1 - quarterFirstMonth.Day);

			return new DateTime(quarterStart.Year, quarterStart.Month, quarterStart.Day, 0, 0, 0, 0);
		}

		public static DateTime GetQuarterEndDate()
		{
			System.DateTime quarterStart, quarterEnd, quarterFirstMonth;

			quarterFirstMonth = System.DateTime.Now.AddMonths(-((System.DateTime.Now.Month - 1) % 3));
			quarterStart = quarterFirstMonth.AddDays(1 - quarterFirstMonth.Day);
			// Three months past the quarter start, minus one day, gives the last day of the
			// quarter; 1 April gives 30 June.
			quarterEnd = quarterStart.AddMonths(3).AddDays(-1);
			return new DateTime(quarterEnd.Year, quarterEnd.Month, quarterEnd.Day, 0, 0, 0, 0);
		}

		public static DateTime GetYearStartDate()
		{
			return new DateTime(System.DateTime.Now.Year, 1, 1);
		}

		public static DateTime GetYearEndDate()
		{
			return new DateTime(System.DateTime.Now.Year, 12, 31);
		}

		#endregion

		#region 操符符重载

		/// <summary>
		/// Adds each calendar field of value2 as an amount, in the order milliseconds, seconds,
		/// minutes, hours, days, months, years. For example, 10 January 2020 plus a value of 1
		/// January of year 1 at midnight adds 1 day, 1 month and 1 year, which gives 11 February
		/// 2021.
		/// </summary>
		public static DateTime operator +(DateTime value1, DateTime value2)
		{
			return new DateTime(value1.Value.AddMilliseconds(value2.Value.Millisecond).AddSeconds(value2.Value.Second).AddMinutes(value2.Value.Minute).AddHours(value2.Value.Hour).AddDays(value2.Value.Day).AddMonths(value2.Value.Month).AddYears(value2.Value.Year));
		}

		/// <summary>
		/// An int or double added to an instance, in either order, is taken as a number of days,
		/// and fractional doubles add part of a day.
		/// </summary>
		public static DateTime operator +(DateTime value1, int value2)
		{
			return new DateTime(value1.Value.AddDays(value2));
		}
		public static DateTime operator +(int value1, DateTime value2)
		{
			return new DateTime(value2.Value.AddDays(value1));
		}

		public static DateTime operator +(DateTime value1, double value2)
		{
			return new DateTime(value1.Value.AddDays(value2));
		}
		public static DateTime operator +(double value1, DateTime value2)
		{
			return new DateTime(value2.Value.AddDays(value1));
		}

		/// <summary>
		/// Concatenation uses the overridden ToString, so a midnight value appears as a short date
		/// only.
		/// </summary>
		public static string operator +(string value1, DateTime value2)
		{
			return value1 + value2.ToString();
		}
		public static string operator +(DateTime value1, string value2)
		{
			return value1.ToString() + value2;
		}

		/// <summary>
		/// Subtracts each field of value2 in the same order as the DateTime + DateTime operator.
		/// </summary>
		public static DateTime operator -(DateTime value1, DateTime value2)
		{
			return new DateTime(value1.Value.AddMilliseconds(-value2.Value.Millisecond).AddSeconds(-value2.Value.Second).AddMinutes(-value2.Value.Minute).AddHours(-value2.Value.Hour).AddDays(-value2.Value.Day).AddMonths(-value2.Value.Month).AddYears(-value2.Value.Year));
		}

		public static DateTime operator -(DateTime value1, int value2)
		{
			return new DateTime(value1.Value.AddDays(-value2));
		}

		public static DateTime operator -(DateTime value1, double value2)
		{
			return new DateTime(value1.Value.AddDays(-value2));
		}

		/// <summary>
		/// Returns the number minus the day of the month of value2, not a date.
		/// </summary>
		public static int operator -(int value1, DateTime value2)
		{
			return value1 - value2.Value.Day;
		}

		public static double operator -(double value1, DateTime value2)
		{
			return value1 - value2.Value.Day;
		}

		/// <summary>
		/// Equal references give false before any null test, so null &gt; null is false. Otherwise
		/// null ranks below every instance: a null left side is never greater, and a null right
		/// side always loses.
		/// </summary>
		public static bool operator >(DateTime value1, DateTime value2)
		{
			if (ReferenceEquals(value1, value2))
				return false;
			if (ReferenceEquals(value1, null))
				return false;
			if (ReferenceEquals(value2, null))
				return true;
			return value1.Value.CompareTo(value2.Value) > 0;
		}

		/// <summary>
		/// Compares only Value.Day, the day of the month (1 to 31), with the number. A 20 March
		/// value is &gt; 15 and also &gt; 15.5, whatever the month or year.
		/// </summary>
		public static bool operator >(DateTime value1, int value2)
		{
			if (ReferenceEquals(value1, null))
				return false;
			return value1.Value.Day > value2;
		}
		public static bool operator >(int value1, DateTime value2)
		{
			if (ReferenceEquals(value2, null))
				return true;
			return value1 > value2.Value.Day;
		}

		public static bool operator >(DateTime value1, double value2)
		{
			if (ReferenceEquals(value1, null))
				return false;
			return value1.Value.Day > value2;
		}
		public static bool operator >(double value1, DateTime value2)
		{
			if (ReferenceEquals(value2, null))
				return true;
			return value1 > value2.Value.Day;
		}

		/// <summary>
		/// Two null references count as equal here, so &gt;= and &lt;= return true for them.
		/// </summary>
		public static bool operator >=(DateTime value1, DateTime value2)
		{
			if (ReferenceEquals(value1, value2))
				return true;
			if (ReferenceEquals(value1, null))
				return false;
			if (ReferenceEquals(value2, null))
				return true;
			return value1.Value.CompareTo(value2.Value) >= 0;
		}

		public static bool operator >=(DateTime value1, int value2)
		{
			if (ReferenceEquals(value1, null))
				return false;
			return value1.Value.Day >= value2;
		}
		public static bool operator >=(int value1, DateTime value2)
		{
			if (ReferenceEquals(value2, null))
				return true;
			return value1 >= value2.Value.Day;
		}

		public static bool operator >=(DateTime value1, double value2)
		{
			if (ReferenceEquals(value1, null))
				return false;
			return value1.Value.Day >= value2;
		}
		public static bool operator >=(double value1, DateTime value2)
		{
			if (ReferenceEquals(value2, null))
				return true;
			return value1 >= value2.Value.Day;
		}

		/// <summary>
		/// Two nulls are equal, and one null against an instance is unequal. Non-null values
		/// compare by full date and time through CompareTo.
		/// </summary>
		public static bool operator ==(DateTime value1, DateTime value2)
		{
			if (ReferenceEquals(value1, value2))
				return true;
			if (ReferenceEquals(value1, null))
				return false;
			if (ReferenceEquals(value2, null))
				return false;
			return value1.Value.CompareTo(value2.Value) == 0;
		}

		/// <summary>
		/// Matches when the day of the month equals the number, so any date on the 5th is == 5.
		/// </summary>
		public static bool operator ==(DateTime value1, int value2)
		{
			if (ReferenceEquals(value1, null))
				return false;
			return value1.Value.Day == value2;
		}
		public static bool operator ==(int value1, DateTime value2)
		{
			if (ReferenceEquals(value2, null))
				return false;
			return value1 == value2.Value.Day;
		}

		public static bool operator ==(DateTime value1, double value2)
		{
			if (ReferenceEquals(value1, null))
				return false;
			return value1.Value.Day == value2;
		}
		public static bool operator ==(double value1, DateTime value2)
		{
			if (ReferenceEquals(value2, null))
				return false;
			return value1 == value2.Value.Day;
		}

		public static bool operator !=(DateTime value1, DateTime value2)
		{
			if (ReferenceEquals(value1, value2))
				return false;
			if (ReferenceEquals(value1, null))
				return true;
			if (ReferenceEquals(value2, null))
				return true;
			return value1.Value.CompareTo(value2.Value) != 0;
		}

		public static bool operator !=(DateTime value1, int value2)
		{
			if (ReferenceEquals(value1, null))
				return true;
			return value1.Value.Day != value2;
		}
		public static bool operator !=(int value1, DateTime value2)
		{
			if (ReferenceEquals(value2, null))
				return true;
			return value1 != value2.Value.Day;
		}

		public static bool operator !=(DateTime value1, double value2)
		{
			if (ReferenceEquals(value1, null))
				return true;
			return value1.Value.Day != value2;
		}
		public static bool operator !=(double value1, DateTime value2)
		{
			if (ReferenceEquals(value2, null))
				return true;
			return value1 != value2.Value.Day;
		}

		/// <summary>
		/// A null left side is always &lt;= and a null right side never is, which keeps null below
		/// every instance.
		/// </summary>
		public static bool operator <=(DateTime value1, DateTime value2)
		{
			if (ReferenceEquals(value1, value2))
				return true;
			if (ReferenceEquals(value1, null))
				return true;
			if (ReferenceEquals(value2, null))
				return false;
			return value1.Value.CompareTo(value2.Value) <= 0;
		}

		public static bool operator <=(DateTime value1, int value2)
		{
			if (ReferenceEquals(value1, null))
				return true;
			return value1.Value.Day <= value2;
		}
		public static bool operator <=(int value1, DateTime value2)
		{
			if (ReferenceEquals(value2, null))
				return false;
			return value1 <= value2.Value.Day;
		}

		public static bool operator <=(DateTime value1, double value2)
		{
			if (ReferenceEquals(value1, null))
				return true;
			return value1.Value.Day <= value2;
		}
		public static bool operator <=(double value1, DateTime value2)
		{
			if (ReferenceEquals(value2, null))
				return false;
			return value1 <= value2.Value.Day;
		}

		/// <summary>
		/// Mirrors &gt; with the operands swapped, so null &lt; instance is true and instance &lt;
		/// null is false.
		/// </summary>
		public static bool operator <(DateTime value1, DateTime value2)
		{
			if (ReferenceEquals(value1, value2))
				return false;
			if (ReferenceEquals(value1, null))
				return true;
			if (ReferenceEquals(value2, null))
				return false;
			return value1.Value.CompareTo(value2.Value) < 0;
		}
		public static bool operator <(DateTime value1, int value2)
		{
			if (ReferenceEquals(value1, null))
				return true;
			return value1.Value.Day < value2;
		}
		public static bool operator <(int value1, DateTime value2)
		{
			if (ReferenceEquals(value2, null))
				return false;
			return value1 < value2.Value.Day;
		}

		public static bool operator <(DateTime value1, double value2)
		{
			if (ReferenceEquals(value1, null))
				return true;
			return value1.Value.Day < value2;
		}
		public static bool operator <(double value1, DateTime value2)
		{
			if (ReferenceEquals(value2, null))
				return false;
			return value1 < value2.Value.Day;
		}

		#endregion

		#region 构造函数

		public DateTime(System.DateTime value)
		{
			Value = value;
		}

		public DateTime(int year, int month, int day, int hour, int minute, int second, int millisecond)
		{
			Value = new System.DateTime(year, month, day, hour, minute, second, millisecond);
		}

		public DateTime(int year, int month, int day, int hour, int minute, int second)
		{
			Value = new System.DateTime(year, month, day, hour, minute, second, 0);
		}

		public DateTime(int year, int month, int day)
		{
			Value = new System.DateTime(year, month, day, 0, 0, 0, 0);
		}

		/// <summary>
		/// Takes the date part from System.DateTime.Now at construction time and the time from the
		/// arguments.
		/// </summary>
		public DateTime(int hour, int minute, int second, int millisecond)
		{
			var time = System.DateTime.Now;
			Value = new System.DateTime(time.Year, time.Month, time.Day, hour, minute, second, millisecond);
		}

		#endregion

		#region 方法

		public override string ToString()
		{
			// A value at exactly midnight prints as a short date only; any other time prints as
			// the full date and time, using the current culture.
			if (Value.Hour == 0 && Value.Minute == 0 && Value.Second == 0 && Value.Millisecond == 0)
				return Value.ToShortDateString();
			else
				return Value.ToString();
		}

		/// <summary>
		/// Compares the wrapped values, and a null argument gives false.
		/// </summary>
		public bool Equals(DateTime value)
		{
			if (ReferenceEquals(value, null))
				return false;
			return Value.CompareTo(value.Value) == 0;
		}

		/// <summary>
		/// Pads with leading zeros up to length and never shortens. Year 2024 with length 2 stays
		/// "2024", and month 3 with GetMonth(2) gives "03".
		/// </summary>
		public string GetYear(int length)
		{
			if (Value.Year.ToString().Length >= length)
			{
				return Value.Year.ToString();
			}
			else
			{
				return Value.Year.ToString().PadLeft(length, '0');
			}
		}

		public string GetMonth(int length)
		{
			if (Value.Month.ToString().Length >= length)
			{
				return Value.Month.ToString();
			}
			else
			{
				return Value.Month.ToString().PadLeft(length, '0');
			}
		}

		public string GetWeek()
		{
			// ToString("d") gives the numeric day; Sunday is "0" and is handled by the default
			// branch.
			switch (Value.DayOfWeek.ToString("d"))
			{
				case "1":
					return "星期一";
				case "2":
					return "星期二";
				case "3":
					return "星期三";
				case "4":
					return "星期四";
				case "5":
					return "星期五";
				case "6":
					return "星期六";
				default:
					return "星期日";
			}
		}

		public string GetDay(int length)
		{
			if (Value.Day.ToString().Length >= length)
			{
				return Value.Day.ToString();
			}
			else
			{
				return Value.Day.ToString().PadLeft(length, '0');
			}
		}

		public string GetHour(int length)
		{
			if (Value.Hour.ToString().Length >= length)
			{
				return Value.Hour.ToString();
			}
			else
			{
				return Value.Hour.ToString().PadLeft(length, '0');
			}
		}

		public string GetMinute(int length)
		{
			if (Value.Minute.ToString().Length >= length)
			{
				return Value.Minute.ToString();
			}
			else
			{
				return Value.Minute.ToString().PadLeft(length, '0');
			}
		}

		public string GetSecond(int length)
		{
			if (Value.Second.ToString().Length >= length)
			{
				return Value.Second.ToString();
			}
			else
			{
				return Value.Second.ToString().PadLeft(length, '0');
			}
		}

		public string GetMillisecond(int length)
		{
			if (Value.Millisecond.ToString().Length >= length)
			{
				return Value.Millisecond.ToString();
			}
			else
			{
				return Value.Millisecond.ToString().PadLeft(length, '0');
			}
		}

		/// <summary>
		/// Each Add method wraps the result of the matching System.DateTime call in a new instance
		/// and leaves this one unchanged.
		/// </summary>
		public DateTime Add(TimeSpan value)
		{
			return new DateTime(Value.Add(value));
		}

		public DateTime AddYears(int value)
		{
			return new DateTime(Value.AddYears(value));
		}

		public DateTime AddMonths(int value)
		{
			return new DateTime(Value.AddMonths(value));
		}

		public DateTime AddDays(double value)
		{
			return new DateTime(Value.AddDays(value));
		}

		public DateTime AddHours(double value)
		{
			return new DateTime(Value.AddHours(value));
		}

		public DateTime AddMinutes(double value)
		{
			return new DateTime(Value.AddMinutes(value));
		}

		public DateTime AddSeconds(double value)
		{
			return new DateTime(Value.AddSeconds(value));
		}

		public DateTime AddMilliseconds(double value)
		{
			return new DateTime(Value.AddMilliseconds(value));
		}

		public DateTime AddTicks(long value)
		{
			return new DateTime(Value.AddTicks(value));
		}

		#endregion
	}
}
