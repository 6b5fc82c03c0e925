/*
 * Marks a class, at most once, as a device plugin and carries its display name, description,
 * definition flags, input and output data types and user interface factory type, all fixed at
 * construction and read-only afterwards.
 */
using System;

namespace Alrora.Core
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class DevicePluginAttribute : Attribute
	{
		public DevicePluginAttribute(string displayName, string description, DeviceDefinitionFlags flags, Type inDataType, Type outDataType, Type userInterfaceFactory) {
			DisplayName = displayName;
			Description = description;
			DeviceDefinitionFlags = flags;
			InDataType = inDataType;
			OutDataType = outDataType;
			UserInterfaceFactory = userInterfaceFactory;
		}

		/// <summary>
		/// Uses the description as the display name too, so both properties hold the same string.
		/// </summary>
		public DevicePluginAttribute(string description, DeviceDefinitionFlags flags, Type inDataType, Type outDataType, Type userInterfaceFactory)
			: this(description, description, flags, inDataType, outDataType, userInterfaceFactory) { }

		public string DisplayName { get; private set; }
		public string Description { get; private set; }
		public DeviceDefinitionFlags DeviceDefinitionFlags { get; private set; }
		public Type UserInterfaceFactory { get; private set; }
		public Type InDataType { get; private set; }
		public Type OutDataType { get; private set; }

	}
}
