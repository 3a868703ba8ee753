/*
 * Wraps a nullable System.DateTime so that dates can be missing, and converts it to and from a few
 * fixed string forms and a 64-bit binary string. Formatting and binary conversion return an empty
 * string when there is no value, and parsing empty input gives an empty wrapper rather than an
 * error. The static helpers supply UTC time, hour lists and time zone lists, the latter two as
 * SelectListItem lists for MVC drop-downs.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace obriLix.Business.DatesTimes
{
	/// <summary>
	/// Every member that reads the date checks HasValue first, so an empty instance never throws
	/// from formatting.
	/// </summary>
	public class DateTime
	{
		#region Fields


		private System.Nullable<System.DateTime> _value;

		#endregion Fields

		#region Properties

		public System.Nullable<System.DateTime> Value
		{
			get { return _value; }
			set { _value = value; }
		}
		#endregion Properties

		#region Constructors
		public DateTime()
			: this(null)
		{
		}

		/// <summary>
		/// Only the yyyy_MM_dd format is parsed; any other format or an empty string leaves Value
		/// null.
		/// </summary>
		public DateTime(string DateTimeString, DateTime.DateTimeStringFormat format)
			: this(String2DateTime(DateTimeString, format))
		{
		}

		public DateTime(System.Nullable<System.DateTime> dateTime)
		{
			this.Value = dateTime;
		}
		#endregion Constructors

		public enum DateTimeStringFormat
		{
			yyyy_MM_dd,
			MM_dd_yyyy_HH_mm_ss,
			EventShort
		}

		/// <summary>
		/// The custom formats use the current culture, so day and month names and the "/" separator
		/// in MM/dd/yyyy follow it; EventShort shows the hour without minutes, and its AM/PM
		/// designator is lowercased by AMPM2ampm.
		/// </summary>
		public string ToString(DateTimeStringFormat format)
		{
			string s = "";
			if (Value.HasValue)
			{
				System.DateTime dt = Value.Value;
				switch (format)
				{
					case DateTimeStringFormat.yyyy_MM_dd:
						s = dt.ToString("yyyy-MM-dd");
						break;
					case DateTimeStringFormat.MM_dd_yyyy_HH_mm_ss:
						s = dt.ToString("MM/dd/yyyy HH:mm:ss");
						break;
					case DateTimeStringFormat.EventShort:
						s = AMPM2ampm(dt.ToString("ddd, MMM dd, htt"));
						break;
				}
			}
			return s;
		}

		/// <summary>
		/// Replaces every "AM" or "PM" anywhere in the text, not just the designator, and leaves
		/// other designators unchanged.
		/// </summary>
		public static string AMPM2ampm(string time)
		{
			return time.Replace("AM", "am").Replace("PM", "pm");
		}


		public string ToBinaryString()
		{
			return ToBinaryString(DateTimeType.DateTime);
		}

		public enum DateTimeType
		{
			DateTime,
			Date,
		}

		public bool HasValue
		{
			get { return Value.HasValue; }
		}

		/// <summary>
		/// Does nothing when empty; seconds and fractions are reset to zero, Kind becomes
		/// Unspecified, and an hour outside 0-23 throws ArgumentOutOfRangeException.
		/// </summary>
		public void SetTime(int hour, int minute)
		{
			if (Value.HasValue)
			{
				System.DateTime dt = Value.Value;
				System.DateTime modified = new System.DateTime(dt.Year, dt.Month, dt.Day, hour, minute, 0);
				Value = modified;
			}
		}
        

		/// <summary>
		/// ToBinary packs ticks and Kind into one long, written as decimal text; the Date option
		/// first truncates to midnight, which also sets Kind to Unspecified.
		/// </summary>
		public string ToBinaryString(DateTimeType t)
		{
			string s = "";
			if (Value.HasValue)
			{
				System.DateTime dt;
				switch (t)
				{
					case DateTimeType.DateTime:
						dt = Value.Value;
						break;
					case DateTimeType.Date:
						dt = Value.Value;
						dt = new System.DateTime(dt.Year, dt.Month, dt.Day);
						break;
					default:
						dt = Value.Value;
						break;
				}
				s = dt.ToBinary().ToString();
			}
			return s;
		}

		/// <summary>
		/// Reverses ToBinaryString; null or empty gives an empty wrapper, and non-numeric text
		/// makes Convert.ToInt64 throw FormatException.
		/// </summary>
		public static DateTime FromBinaryString(string s)
		{
			System.Nullable<System.DateTime> dt = null;
			if (!string.IsNullOrEmpty(s))
			{
				dt = System.DateTime.FromBinary(System.Convert.ToInt64(s));
			}
			return new DateTime(dt);
		}
        
		/// <summary>
		/// Reads the local clock and converts it to UTC.
		/// </summary>
		public static System.DateTime Now
		{
			get { return System.DateTime.Now.ToUniversalTime(); }
		}

		public static List<int> GetHours()
		{
			List<int> hour = new List<int>();
			for (int i = 0; i < 24; i++)
			{
				hour.Add(i);
			}
			return hour;
		}

		public static List<SelectListItem> GetHours_SelectListItem()
		{
			return GetHours().ConvertAll<SelectListItem>(HourToSelectListItem);
		}

		/// <summary>
		/// The value stays unpadded while the text is two digits, so 7 gives Value "7" and Text
		/// "07".
		/// </summary>
		public static SelectListItem HourToSelectListItem(int hour)
		{
			return new SelectListItem() { Value = hour.ToString(), Text = hour.ToString("00") };
		}

		public static List<TimeZone> GetTimeZones()
		{
			return new List<TimeZoneInfo>(TimeZoneInfo.GetSystemTimeZones()).ConvertAll<TimeZone>(TimeZone.TimeZoneInfo2TimeZone);
		}

		public static List<SelectListItem> GetTimeZones_SelectListItem()
		{
            return GetTimeZones().ConvertAll<SelectListItem>(TimeZone.TimeZoneToSelectListItem);
		}

		#region Conversions
		/// <summary>
		/// Requires exactly three dash-separated parts, otherwise returns null; non-numeric parts
		/// throw FormatException and an impossible month or day throws ArgumentOutOfRangeException.
		/// </summary>
		public static System.Nullable<System.DateTime> String2DateTime(string DateTimeString, DateTimeStringFormat format)
		{
			System.Nullable<System.DateTime> dt = null;
			if (!string.IsNullOrEmpty(DateTimeString))
			{
				switch (format)
				{
					case DateTimeStringFormat.yyyy_MM_dd:
                        List<string> parts = new List<string>(DateTimeString.Split("-".ToCharArray()));
						if (parts.Count == 3)
						{
							int year = System.Convert.ToInt32(parts[0]);
							int month = System.Convert.ToInt32(parts[1]);
							int day = System.Convert.ToInt32(parts[2]);
                            dt = new System.DateTime(year, month, day);
						}
                        
						break;
				}
			}
			return dt;
		}

		public static string DateTime2String(System.DateTime datetime, DateTimeStringFormat format)
		{
			DateTime d = new DateTime(datetime);
			return d.ToString(format);
		}

		/// <summary>
		/// Drops the time of day; the result's Kind is Unspecified.
		/// </summary>
		public static System.DateTime DateTime2Date(System.DateTime datetime)
		{
			return new System.DateTime(datetime.Year, datetime.Month, datetime.Day);
		}
        #endregion Conversions

        /// <summary>
        /// UTC stamp with four fractional-second digits, so stamps sort as text in time order.
        /// </summary>
        public static string CreateFileStamp_DateTimeUtc()
        {
            return System.DateTime.UtcNow.ToString("yyyyMMdd_HHmmss_ffff");
        }
    }
}
