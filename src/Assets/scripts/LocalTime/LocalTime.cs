/*
 * Derives Unix-epoch counts of seconds, minutes and days from the local clock.
 */
using UnityEngine;
using System;

public class LocalTime : MonoBehaviour {

	void Start () {
	}

	// 获取从1970年起的天数
	public static int GetDateNum(){
		return (int)Mathf.Floor ((GetLongTime () / (60 * 60 * 24)));
	}
	// 获取从1970年起的分钟数
	public static uint GetSecondsNum(){
		return GetLongTime()/60;
	}
	// 获得时间戳
	public static uint GetLongTime(){
		DateTime dt2=new DateTime(1970,1,1); 
		DateTime dt1;
		TimeSpan ts;
		TimeZone tz = TimeZone.CurrentTimeZone;
		dt1 = DateTime.Now; 
		ts = dt1-dt2; 

		TimeSpan span = tz.GetUtcOffset (dt1);
		// Subtracting the zone's UTC offset turns local time into UTC; for example, UTC+8 removes
		// eight hours.
		ts -= span;
		return (uint)ts.TotalSeconds;
	}

}
