using System.Collections.Generic;

namespace Nodes
{
	/// <summary>
	/// A device-settings profile: one per format version. It binds each parameter slot (a
	/// ParameterCatalog entry and a value index) to the bytes of the device's settings block
	/// that hold it, with the default the parameter starts at.
	/// </summary>
	public abstract class SettingsProfile
	{
		private readonly Dictionary<Slot, ValueBinding> bindings = new Dictionary<Slot, ValueBinding>();
		private readonly PropertyBag defaults = new PropertyBag();

		/// <summary>
		/// The format version a device reports as the low byte of its identification.
		/// </summary>
		public abstract byte FormatVersion { get; }

		/// <summary>
		/// The device type written into a settings file.
		/// </summary>
		public virtual byte DeviceType { get { return 0; } }

		public abstract string Title { get; }

		/// <summary>
		/// The size of the settings block of the identified device.
		/// </summary>
		public abstract int GetBlockSize(BytePair pair);

		/// <summary>
		/// The type of each parameter value, and how many values a parameter holds.
		/// </summary>
		public TypeWrapper ValueType { get; private set; }

		public int SlotCount { get; private set; }

		public bool Supports(BytePair pair)
		{
			return pair.Low == FormatVersion;
		}

		protected void SetTypedValue(TypeWrapper type, int count)
		{
			ValueType = type;
			SlotCount = count;
		}

		/// <summary>
		/// A null binding removes the slot, so a profile can drop what its base defined.
		/// </summary>
		protected void AddBinding(TypedValue value, int index, ValueBinding binding)
		{
			Slot slot = new Slot(value, index);
			if (binding == null)
			{
				bindings.Remove(slot);
				defaults.Set(slot, null);
			}
			else
				bindings[slot] = binding;
		}

		protected void AddParameter(TypedValue value, int index)
		{
			AddBinding(value, index, null);
		}

		protected SignedBinding AddParameter(TypedValue value, int index, int address, int size, IMapping mapping, double defaultValue)
		{
			SignedBinding binding = new SignedBinding(address, size);
			binding.Source = mapping;
			AddBinding(value, index, binding);
			defaults.Set(new Slot(value, index), defaultValue);
			return binding;
		}

		/// <summary>
		/// As the six-argument form, for the one device type given last.
		/// </summary>
		protected SignedBinding AddParameter(TypedValue value, int index, int address, int size, IMapping mapping, double defaultValue, int deviceType)
		{
			SignedBinding binding = AddParameter(value, index, address, size, mapping, defaultValue);
			binding.Command = (byte)deviceType;
			return binding;
		}

		/// <summary>
		/// One value per default, at consecutive addresses of size bytes each.
		/// </summary>
		protected void AddParameter(TypedValue value, int address, int size, IMapping mapping, double[] defaultValues)
		{
			for (int index = 0; index < defaultValues.Length; index++)
				AddParameter(value, index, address + index * size, size, mapping, defaultValues[index]);
		}

		public ValueBinding GetBinding(Slot slot)
		{
			ValueBinding binding;
			return bindings.TryGetValue(slot, out binding) ? binding : null;
		}

		public PropertyBag CreateDefaults()
		{
			return defaults.Clone();
		}

		/// <summary>
		/// The values of a settings block read from the identified device.
		/// </summary>
		public PropertyBag Read(BytePair pair, ByteBuffer buffer)
		{
			PropertyBag values = new PropertyBag();
			foreach (KeyValuePair<Slot, ValueBinding> entry in bindings)
			{
				if (entry.Value.AppliesTo(pair.High))
					values.Set(entry.Key, entry.Value.Read(pair, buffer));
			}
			return values;
		}

		public void Write(BytePair pair, ByteBuffer buffer, PropertyBag values)
		{
			foreach (KeyValuePair<Slot, ValueBinding> entry in bindings)
			{
				object value = values.Get(entry.Key);
				if (value != null && entry.Value.AppliesTo(pair.High))
					entry.Value.Write(pair, buffer, value, values);
			}
		}
	}
}
