using System;

namespace JALVEDOR.NC
{
	/// <summary>
	/// Marks a class whose constants are notification keys.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class NotificationKeyContainerAttribute : Attribute
	{
	}
}
