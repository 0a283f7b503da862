/*
 * Fifteen single-bit flags, CASE00 at 1 up to CASE14 at 16384, so codes combine by OR, e.g. CASE00
 * | CASE02 is 5.
 */
using System;

namespace BraleZo.ReversiD.Utils
{
	[Flags]
	public enum DiagnosticCode
	{
		CASE00			= 0x01 << 0,
		CASE01			= 0x01 << 1,
		CASE02			= 0x01 << 2,
		CASE03			= 0x01 << 3,
		CASE04			= 0x01 << 4,
		CASE05			= 0x01 << 5,
		CASE06			= 0x01 << 6,
		CASE07			= 0x01 << 7,
		CASE08			= 0x01 << 8,
		CASE09			= 0x01 << 9,
		CASE10			= 0x01 << 10,
		CASE11			= 0x01 << 11,
		CASE12			= 0x01 << 12,
		CASE13			= 0x01 << 13,
		CASE14			= 0x01 << 14
	}
}
