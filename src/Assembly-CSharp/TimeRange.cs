/*
 * Represents a begin/end pair of DateTimes, defaulting to MinValue..MaxValue, which is an open
 * range. A range is loaded from a "time_range" element whose children carry a "bound" attribute,
 * can be narrowed toward an intersection, and is written back as XML holding only tick counts.
 * valid treats begin as inclusive and end as exclusive. The static helpers read dates and spans
 * either from a ticks child or from calendar fields, and build the matching date_time, time_span
 * and time_range elements, so loading and saving use the same layout.
 */
using System;
using System.Xml;
using UnityEngine;

public class TimeRange
{
	// Constructors
	public TimeRange()
	{
		mBegin	= DateTime.MinValue;
		mEnd	= DateTime.MaxValue;
	}
	
	public TimeRange( XmlNode node )
	{
		mBegin	= DateTime.MinValue;
		mEnd	= DateTime.MaxValue;
		
		// Defaults are set first, so a missing bound child leaves that side open.
		setFromXML( node );
	}
	
	public TimeRange( DateTime _begin, DateTime _end )
	{
		mBegin	= _begin;
		mEnd	= _end;
	}
	
	~TimeRange()
	{
	}
	
	// Functions
	public TimeRange clone()
	{
		// A shallow copy suffices because the only fields are DateTime values.
		return this.MemberwiseClone() as TimeRange;
	}
	
	public void setFromXML( XmlNode node )
	{
		// A node with any other name leaves the range unchanged.
		if ( node.Name == "time_range" )
		{
			foreach( XmlNode beginEndNode in node.ChildNodes )
			{
				// Any bound value other than "begin" sets the end.
				string	boundName	= GrXml.getAttributeFromNode( beginEndNode, "bound" ).Value;
				
				if ( boundName == "begin" )
				{
					// begin value.
					this.mBegin = loadDateTimeFromXML( beginEndNode );
				}
				else
				{
					// end value.
					this.mEnd = loadDateTimeFromXML( beginEndNode );
				}
			}
		}
	}
	
	/// <summary>
	/// Intersects the two ranges: begins 2 and 5 with ends 9 and 7 give 5..7. Disjoint ranges leave
	/// begin after end, so timeSpan turns negative and valid is false.
	/// </summary>
	public void takeInnerRange( TimeRange range )
	{
		takeGreaterBegin( range.begin );
		takeLesserEnd( range.end );
	}
	
	public void takeGreaterBegin( DateTime newBegin )
	{
		if ( newBegin > this.begin )
		{
			mBegin = newBegin;
		}
	}
	
	public void takeLesserEnd( DateTime newEnd )
	{
		if ( newEnd < this.end )
		{
			mEnd = newEnd;
		}
	}

	public static DateTime loadDateTimeFromXML( XmlNode node )
	{
		// A null node yields MinValue, an open begin.
		if ( node == null )
		{
			// The time has no limit.
			return DateTime.MinValue;
		}
		else
		{
			XmlNode ticksNode			= node[ "ticks" ];
			
			// The ticks child takes precedence; Int64.Parse throws FormatException on non-numeric
			// text.
			if ( ticksNode != null )
			{
				return new DateTime( System.Int64.Parse( ticksNode.InnerXml ), DateTimeKind.Utc );
			}
			else
			{
				// With every field missing, the result equals DateTime.MinValue in ticks.
				int			year		= GrXml.getInt( node, "year", 1 );
				int			month		= GrXml.getInt( node, "month", 1 );
				int			day			= GrXml.getInt( node, "day", 1 );
				
				int			hour		= GrXml.getInt( node, "hour", 0 );
				int			minute		= GrXml.getInt( node, "minute", 0 );
				int			second		= GrXml.getInt( node, "second", 0 );
				
				return new DateTime( year, month, day, hour, minute, second, DateTimeKind.Utc );
			}
		}
	}
	
	public static TimeSpan loadTimeSpanFromXML( XmlNode node )
	{
		if ( node == null )
		{
			return TimeSpan.Zero;
		}
		else
		{
			long	ticks		= GrXml.getLong( node, "ticks", 0 );
			// A tick count of 0 counts as absent and falls back to the calendar fields; if all are
			// missing the result is TimeSpan.Zero.
			if ( ticks != 0 )
			{
				return new TimeSpan( ticks );
			}
			else
			{
				int	days		= GrXml.getInt( node, "days", 0 );
				int	hours		= GrXml.getInt( node, "hours", 0 );
				int	minutes		= GrXml.getInt( node, "minutes", 0 );
				int	seconds		= GrXml.getInt( node, "seconds", 0 );
				
				return new TimeSpan( days, hours, minutes, seconds );
			}
		}
	}
	
	public static XmlNode createDateTimeForXML( XmlDocument xmlDoc, DateTime dateTime, string boundName )
	{
		XmlNode dateTimeNode = xmlDoc.CreateElement( "date_time" );
		
		// The bound attribute is added only for a non-empty name, matching what setFromXML reads.
		if ( !System.String.IsNullOrEmpty( boundName ) )
		{
			XmlAttribute bound = xmlDoc.CreateAttribute( "bound" );
			bound.Value = boundName;
			
			dateTimeNode.Attributes.Append( bound );
		}
		
		// Only ticks are written, which loadDateTimeFromXML prefers; the Kind is not stored and
		// comes back as Utc.
		dateTimeNode.AppendChild( createNode( xmlDoc, "ticks", dateTime.Ticks.ToString() ) );
		
		return dateTimeNode;
	}
	
	public static XmlNode createTimeSpanForXML( XmlDocument xmlDoc, TimeSpan timeSpan )
	{
		XmlNode timeSpanNode = xmlDoc.CreateElement( "time_span" );
		
		timeSpanNode.AppendChild( createNode( xmlDoc, "ticks", timeSpan.Ticks.ToString() ) );
		
		return timeSpanNode;
	}
	
	public static XmlNode createTimeRangeForXML( XmlDocument xmlDoc, TimeRange timeRange )
	{
		XmlNode timeRangeNode = xmlDoc.CreateElement( "time_range" );
		
		// Begin is written before end, each with its bound attribute, in the form setFromXML
		// reads.
		timeRangeNode.AppendChild( createDateTimeForXML( xmlDoc, timeRange.begin, "begin" ) );
		timeRangeNode.AppendChild( createDateTimeForXML( xmlDoc, timeRange.end, "end" ) );
		
		return timeRangeNode;
	}
	
	public static XmlNode createNode( XmlDocument xmlDoc, string nodeName, string innerXML )
	{
		XmlNode ticksNode = xmlDoc.CreateElement( nodeName );
		ticksNode.InnerXml = innerXML;
		
		return ticksNode;
	}
	
	// Attributes
	public bool valid
	{
		get
		{
			// Compares local now against the bounds; DateTime.CompareTo looks only at ticks, not
			// at Kind.
			DateTime currentDateTime = System.DateTime.Now;
			return ( currentDateTime.CompareTo( this.mBegin ) >= 0 &&
			         currentDateTime.CompareTo( this.mEnd ) < 0 );
		}
	}
	
	public TimeSpan timeSpan
	{
		// For the default open range this is the full span from MinValue to MaxValue.
		get { return this.mEnd - this.mBegin; }
	}
	
	public DateTime begin
	{
		get { return mBegin; }
	}
	
	public DateTime end
	{
		get { return mEnd; }
	}
	
	// Members
	private DateTime mBegin;
	private DateTime mEnd;
};
