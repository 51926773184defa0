/*
 * Checks the value helpers: ss_ManageValue counting toward an aim on each update call,
 * ss_ManageValueCounter formatting labels and playing SE while it counts, ss_ManageValueGauge
 * stepping a gauge with delay, wrapping and callbacks, and ss_ParserCsv reading cells. Counter and
 * Gauge attach components through Host.Add and capture their draw callbacks, so the assertions
 * read what would be shown. Gauge starts each gauge at max 100 and value 0 with a ten-frame move.
 * Playing counts the sound host's sources that are playing a given clip name, which is how SE
 * plays are counted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using D = ss_ManageValueCounter.DispType;

// The jobs: counted value, number label, gauge, CSV. Until the first fps interval the
// frame multiplier is 1, so a step of n moves n a frame.
public class ValueJobsTest {
	static ss_ManageValueCounter Counter( D type, int digit, ss_ManageValueCounter.FuncDrawLabel show ) {
		var c = Host.Add<ss_ManageValueCounter>( new GameObject( "Counter" ), k => { k.m_type = type; k.DigitNum = digit; } );
		c.SetCallDrawLabel( show );
		return c;
	}
	static ss_ManageValueGauge Gauge( int delay, List<float> rates ) {
		var g = Host.Add<ss_ManageValueGauge>( new GameObject( "Gauge" ), k => { k.MoveFrame = 10; k.DelayFrame = delay; } );
		g.SetCallDrawGauge( r => rates.Add( r ) );
		g.Setup( 100, 0 );
		return g;
	}
	static int Playing( string clip ) {
		// Only sources that are currently playing are counted, so an SE that has finished drops
		// out.
		return Host.Sound.GetComponents<AudioSource>().Count( a => a.isPlaying && a.clip.name == clip );
	}

	[Fact]
	public void CountedValue() {
		Host.Begin();
		var v = Host.Add<ss_ManageValue>( new GameObject( "Value" ) );
		v.SetValue( 600 ); // 600 / DefaultCountFrame 60: 10 a step
		// UpdateValue returns true while it is still changing the value and false once the aim is
		// reached.
		Assert.True( v.UpdateValue() );
		Assert.Equal( 10, v.GetValue() );
		for ( int i = 0; i < 59; i++ ) v.UpdateValue();
		Assert.Equal( 600, v.GetValue() );
		Assert.False( v.IsBusy() );
		Assert.False( v.UpdateValue() );
	}

	[Fact]
	public void ValueJumpsStepsDownToAimAndKeepsOneStep() {
		Host.Begin();
		var v = Host.Add<ss_ManageValue>( new GameObject( "Value" ) );
		// A step of -1 jumps straight to the aim and leaves nothing to count.
		v.SetValue( 100, -1 );
		Assert.Equal( 100, v.GetValue() );
		Assert.False( v.IsBusy() );
		v.SetValue( 0, 42 ); // 58, 16, then 0, not below
		v.UpdateValue(); v.UpdateValue();
		Assert.Equal( 16, v.GetValue() );
		v.UpdateValue();
		Assert.Equal( 0, v.GetValue() );
		v.SetValue( 30 ); // 30 / 60 rounds to 0: at least 1
		v.UpdateValue();
		Assert.Equal( 1, v.GetValue() );
	}

	[Fact]
	public void NumberLabel() {
		Host.Begin();
		string label = null;
		var c = Counter( D.COMMA, 8, t => label = t );
		c.LabelHead = "Score ";
		Host.Frames( 1 );
		Assert.Equal( "Score 0", label );
		c.SetPlaySe( "se1", 4 );
		// A step of 600 takes ten frames to go from 0 to 6000, so after five frames the label
		// shows 3,000.
		c.SetValue( 6000, 600 );
		Host.Frames( 5 );
		Assert.Equal( "Score 3,000", label );
		Host.Frames( 5 );
		Assert.Equal( "Score 6,000", label );
		Assert.Equal( 2, Playing( "se1" ) ); // on the 4th and 8th change
	}

	[Fact]
	public void LabelFormatsKeepSignAndFillDecimals() {
		Host.Begin();
		string label = null;
		// show creates a new counter on each call, sets it with Setup and returns the label that
		// was drawn, without stepping any frames.
		Func<D, int, int, string> show = ( type, digit, val ) => { Counter( type, digit, t => label = t ).Setup( val ); return label; };
		Assert.Equal( "-123", show( D.NORMAL, 8, -123 ) );
		Assert.Equal( "1,234,567", show( D.COMMA, 8, 1234567 ) );
		Assert.Equal( "123,456", show( D.COMMA, 8, 123456 ) );
		// Commas group digits from the right and never follow the minus sign. ZERO_FILL pads to
		// the digit count but does not cut longer numbers. PERIOD places the given number of
		// decimals and fills leading zeros, keeping the sign for values below one.
		Assert.Equal( "-123", show( D.COMMA, 8, -123 ) );
		Assert.Equal( "-123,456", show( D.COMMA, 8, -123456 ) );
		Assert.Equal( "-1,234", show( D.COMMA, 8, -1234 ) );
		Assert.Equal( "00001234", show( D.ZERO_FILL, 8, 1234 ) );
		Assert.Equal( "123456789", show( D.ZERO_FILL, 8, 123456789 ) );
		Assert.Equal( "12.34", show( D.PERIOD, 2, 1234 ) );
		Assert.Equal( "0.05", show( D.PERIOD, 2, 5 ) );
		Assert.Equal( "-0.05", show( D.PERIOD, 2, -5 ) );
		Assert.Equal( "-0.12", show( D.PERIOD, 2, -12 ) );
		Assert.Equal( "-12.34", show( D.PERIOD, 2, -1234 ) );
	}

	[Fact]
	public void CounterDelayHoldsValueAndLabelAndIsNotExtended() {
		Host.Begin();
		string label = null;
		var c = Counter( D.NORMAL, 8, t => label = t );
		c.Setup( 0 );
		c.SetDelayFrame( 12 );
		c.SetValue( 600, 60 );
		Host.Frames( 6 );
		// Setting a delay of 100 while the 12-frame delay is running does not extend it. Twelve
		// held frames plus ten steps fit within 26, so the count has finished.
		c.SetDelayFrame( 100 );
		Assert.Equal( "0", label );
		Host.Frames( 20 );
		Assert.Equal( "600", label );
		Assert.False( c.IsBusy() );
	}

	[Fact]
	public void GaugeMovesToAim() {
		Host.Begin();
		var rates = new List<float>();
		int maxed = 0;
		var g = Gauge( 0, rates );
		// The max callback receives the gauge's own GameObject and fires once on reaching 100.
		g.SetMaxCallback( go => { Assert.Same( g.gameObject, go ); maxed++; } );
		g.SetRate( 0.5f ); // 50 over MoveFrame 10: 5 a step
		Host.Frames( 10 );
		// The draw callback receives the rate every frame, starting with 0 before the first step.
		Assert.Equal( new[] { 0f, 0.05f, 0.1f }, rates.Take( 3 ) );
		Assert.Equal( 0.5f, rates.Last() );
		g.SetValue( 100 );
		Host.Frames( 10 );
		Assert.Equal( 1f, rates.Last() );
		Assert.Equal( 1, maxed );
	}

	[Fact]
	public void GaugeCarriesOverMaxAndWraps() {
		Host.Begin();
		var rates = new List<float>();
		int wraps = 0, maxed = 0;
		var g = Gauge( 0, rates );
		g.SetCallLimitOver( () => wraps++ );
		g.SetMaxCallback( go => maxed++ );
		g.AddValueLimitOver( 250 ); // step capped at max / MoveFrame = 10
		Host.Frames( 5 );
		g.AddValueLimitOver( 200 ); // the 150 still to come stays: 450 in all
		Host.Frames( 60 );
		// After nine rates, the gauge shows 0.9, wraps to 0 and carries on. 450 in all wraps four
		// times and ends at 50 without firing the max callback.
		Assert.Equal( new[] { 0.9f, 0f, 0.1f }, rates.Skip( 9 ).Take( 3 ) );
		Assert.Equal( 4, wraps );
		Assert.Equal( 0, maxed );
		Assert.Equal( 50, g.GetValue() );
	}

	[Fact]
	public void GaugeDelayIsKeptOnSameAimStopHoldsSpeedZeroJumps() {
		Host.Begin();
		var rates = new List<float>();
		var g = Gauge( 12, rates );
		g.SetValue( 150 );
		Host.Frames( 8 );
		// With a delay of 12 and an aim above max, the value is still 0 after eight frames.
		Assert.Equal( 0, g.GetValue() );
		for ( int i = 0; i < 16; i++ ) { g.SetValue( 150 ); Host.Frames( 1 ); } // same aim over max: the running delay goes on
		// The value stops at the max of 100.
		Assert.Equal( 100, g.GetValue() );
		// With Stop set, speed 0 jumps and draws at once, whereas a speed-10 SetValue is still at
		// 20 after 20 frames.
		g.Stop = true;
		g.SetValue( 20, 0 );
		Assert.Equal( 0.2f, rates.Last() );
		g.SetValue( 80, 10 );
		Host.Frames( 20 );
		Assert.Equal( 20, g.GetValue() );
	}

	[Fact]
	public void Csv() {
		Player.Reset();
		var csv = new ss_ParserCsv();
		Assert.True( csv.ReadCsv( "value_jobs" ) );
		Assert.Equal( 5, csv.GetSizeX() );
		Assert.Equal( 3, csv.GetSizeY() ); // the empty text after the last newline is no row
		// Cells are addressed as (column, row).
		Assert.Equal( "hero", csv.GetString( 0, 1 ) );
		Assert.Equal( 12, csv.GetInt( 1, 1 ) );
		Assert.Equal( new Vector3( 1.5f, -2, 3.25f ), csv.GetVector3( 2, 1 ) );
		Assert.Equal( new Vector2( 0.5f, 0 ), csv.GetVector2( 2, 2 ) );
		// ChangeDivideChar sets the separator used by later reads.
		csv.ChangeDivideChar( ';' );
		Assert.True( csv.ReadString( "a;b\n1;2.5" ) );
		Assert.Equal( 2.5f, csv.GetFloat( 1, 1 ) );
		Assert.True( csv.ReadString( "1\n2" ) ); // one column: the last row has no divider and is kept
		Assert.Equal( 2, csv.GetInt( 0, csv.GetSizeY() - 1 ) );
	}

	[Fact]
	public void CsvMissesReadAsFalseNullOrZero() {
		Player.Reset();
		var csv = new ss_ParserCsv();
		// A missing file or null text returns false. A non-number reads as 0, and a column or row
		// past the table's size reads as null.
		Assert.False( csv.ReadCsv( "missing" ) );
		Assert.False( csv.ReadString( null ) );
		Assert.True( csv.ReadCsv( "value_jobs" ) );
		Assert.Equal( 0, csv.GetInt( 1, 2 ) ); // "x"
		Assert.Null( csv.GetString( 5, 2 ) );
		Assert.Equal( "12", csv.GetString( 1, 1 ) ); // back to an earlier row
		Assert.Null( csv.GetString( 0, 3 ) );
		// Reset empties the parsed table, so even cell (0,0) reads as null.
		csv.Reset();
		Assert.Null( csv.GetString( 0, 0 ) );
	}
}
