/*
 * Declares COM interop views of the Windows Firewall policy, its rule collection and a single
 * rule, with only the members the program calls. Placeholder methods fill the skipped vtable slots
 * so each declared member reaches its true slot. Callers go from the policy's Rules property to an
 * enumerable collection, then read or set each rule's Name and Enabled.
 */
#pragma warning disable CA1707

namespace NetFwTypeLib
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("98325047-C671-4174-8D81-DEFCD3F03186")]
	[ComImport]
	[TypeIdentifier]
	public interface INetFwPolicy2
	{
		// The vtable slots before Rules, left as placeholders so each call reaches its own slot.
		void _VtblGap1_11();

		[DispId(7)]
		INetFwRules Rules
		{
			[DispId(7)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}

	[Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2")]
	[ComImport]
	[TypeIdentifier]
	public interface INetFwRule
	{
		[DispId(1)]
		string Name
		{
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		/// <summary>
		/// Must stand for exactly the slots between Name and Enabled, or Enabled calls a different
		/// method.
		/// </summary>
		void _VtblGap1_24();

		[DispId(14)]
		bool Enabled
		{
			[DispId(14)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(14)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}
	}

	[Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009")]
	[TypeIdentifier]
	[ComImport]
	public interface INetFwRules : IEnumerable
	{
		void _VtblGap1_4();

		/// <summary>
		/// DispId -4 is the standard enumerator id; the marshaler wraps the COM enumeration so
		/// foreach can walk it.
		/// </summary>
		[DispId(-4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		IEnumerator GetEnumerator();
	}
}
