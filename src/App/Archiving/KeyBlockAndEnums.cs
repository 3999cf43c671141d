/*
 * Declares a struct of eight byte-array fields, plus enumerations for search token kinds, twelve
 * Variant values, and boolean rule tokens with brackets.
 */
namespace App.Archiving {
	using System.Management;
	
	/// <summary>
	/// Copying this struct copies the eight array references, not the contents of the arrays.
	/// </summary>
	internal struct KeyBlock {
		internal byte[] Segment1;
		internal byte[] Segment2;
		internal byte[] Segment3;
		internal byte[] Segment4;
		internal byte[] Segment5;
		internal byte[] Segment6;
		internal byte[] Segment7;
		internal byte[] Segment8;
	}
	
	internal enum SearchTokenKind {
		Equal, 
		NotEqual, 
		Variable, 
		Quoted, 
		Contains, 
		StartsWith, 
		EndsWith, 
		Matches
	}
	
	internal enum Variant {
		Value0, 
		Value1, 
		Value2, 
		Value3, 
		Value4, 
		Value5, 
		Value6, 
		Value7, 
		Value8, 
		Value9, 
		Value10, 
		Value11
	}
	
	internal enum RuleTokenKind {
		And, 
		Or, 
		Not, 
		Text, 
		OpenBracket, 
		CloseBracket
	}
}
