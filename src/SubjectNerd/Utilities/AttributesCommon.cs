/*
 * Defines two marker attributes for inspector drawing. EditScriptableAttribute carries no data.
 * ReorderableAttribute stores a header text, a label index start and a single-line flag, which are
 * set only at construction, for a property drawer to read.
 */
using UnityEngine;

namespace SubjectNerd.Utilities
{
	/// <summary>
	/// Has no members, so it only flags the field it is placed on.
	/// </summary>
	public class EditScriptableAttribute : PropertyAttribute { }

	/// <summary>
	/// <para>By putting this attribute on an array or list,</para>
	/// <para> Unity will enable drag and drop reordering of elements</para>
	/// </summary>
	public class ReorderableAttribute : PropertyAttribute
	{
		/// <summary>
		/// <para>Should the array be one line per element.</para>
		/// </summary>
		public bool ElementSingleLine { get; protected set; }

		/// <summary>
		/// <para>List label above list.</para>
		/// </summary>
		public string ElementHeader { get; protected set; }

		/// <summary>
		/// <para>Start index of the index label added on each element.</para>
		/// </summary>
		public bool HeaderZeroIndex { get; protected set; }

		/// <summary>
		/// <para>Enables drag and drop reordering of the elements,</para>
		/// <para> when placed above an array or list field.</para>
		/// </summary>
		public ReorderableAttribute()
		{
			// A bare [Reorderable] binds to this constructor rather than the optional-parameter
			// one, so its labels start at 1, while [Reorderable("Items")] gets a zero-based index
			// from the other constructor's default of true.
			this.ElementHeader = string.Empty;
			this.HeaderZeroIndex = false;
			this.ElementSingleLine = false;
		}

		/// <summary>
		/// <para>Enables drag and drop reordering of the elements,</para>
		/// <para> with labels and starting index choice.</para>
		/// </summary>
		/// <param name="headerString">List label above list</param>
		/// <param name="isZeroIndex">Should the label index start at 0 instead of 1</param>
		/// <param name="isSingleLine">Should the array be one line per element</param>
		public ReorderableAttribute(string headerString = "", bool isZeroIndex = true, bool isSingleLine = false)
		{
			// The setters are protected, so only these constructors or a subclass can change the
			// values after the attribute is built.
			this.ElementHeader = headerString;
			this.HeaderZeroIndex = isZeroIndex;
			this.ElementSingleLine = isSingleLine;
		}
	}
}
