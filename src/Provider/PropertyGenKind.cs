namespace Elrevia.Delphi {

	// Which part of a property InternalDelphiCodeGenerator.WritePropertyTo writes.
	public enum PropertyGenKind {
		/// <summary>
		/// The property line itself, with its read and write accessors.
		/// </summary>
		PropertyAlone,
		PropertyGetter,
		PropertySetter
	}
}
