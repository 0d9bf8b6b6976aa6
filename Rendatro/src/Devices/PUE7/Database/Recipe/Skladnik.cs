/*
 * Defines the abstract base for recipe steps and the factory that builds the right step type by
 * type code. The step type is always written first: as one byte in the binary form, and as its
 * numeric value in the string-list form. CreateFromBinaryReader and CreateFromStringList read that
 * leading type themselves. They map it through Create to a concrete subclass, then let the
 * subclass read the rest. SetTypeBrowsable attaches a per-instance type description provider whose
 * descriptor can hide the Type property from property listings.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using Rendatro.Streaming;
using Rendatro.Communication.Localization;

namespace Rendatro.Devices.PUE7.Database.Recipe
{
	/// <summary>
	/// Reprezentuje generyczny skladnik jak krok do wykoniania na wadze
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class Skladnik : SequentialSerializer
	{
		/// <summary>
		/// Typ skladnika.
		/// </summary>
		[Sequential(0)]
		[Browsable(true)]
		[DisplayNameEx("Type")]
		public virtual SkladnikTyp Type { get; protected set; }
		/// <summary>
		/// Id typu skladnika.
		/// </summary>
		[Browsable(false)]
		[DisplayNameEx("TypeID")]
		public int TypeID { get { return (byte)Type; } }

		/// <summary>
		/// Konstruktor inicjujacy typ skladnika.
		/// </summary>
		/// <param name="type">Typ skladnika.</param>
		public Skladnik(SkladnikTyp type)
		{
			Type = type;
		}

		TypeDescriptionProviderWrapper provider = null;
		/// <summary>
		/// The provider is created and registered for this instance only on the first call; later
		/// calls just flip the flag on the same descriptor.
		/// </summary>
		public void SetTypeBrowsable(bool visible)
		{
			if (provider == null)
			{
				provider = new TypeDescriptionProviderWrapper(TypeDescriptor.GetProvider(Type), this);
				TypeDescriptor.AddProvider(provider, this);
			}
			provider.Descriptor.IsTypeBrowsable = visible;
		}

		/// <summary>
		/// Serializuje typ skladnika.
		/// </summary>
		protected override void DoSerialize(BinaryWriter writer)
		{
			// Only the type byte is written here; CreateFromBinaryReader consumes this byte before
			// calling Deserialize on the created step.
			writer.Write((byte)Type);
		}
		protected override void DoGetValues(SequentialStringList writer)
		{
			// Writes the numeric code, e.g. "3", rather than the enum name; Enum.Parse in
			// CreateFromStringList accepts numeric text as well as names.
			writer.Add(((byte)Type).ToString());
		}

		/// <summary>
		/// Statyczny konstruktor dla skladnika o podanym typie
		/// </summary>
		/// <param name="typ">Typ skladnika ktorego chcemy uzyskac</param>
		/// <returns>Uzyskany skladnik.</returns>
		public static Skladnik Create(SkladnikTyp typ)
		{
			switch (typ)
			{
				case SkladnikTyp.DozujAuto:
					return new SkladnikDozujAuto();
				case SkladnikTyp.DozujRecznie:
					return new SkladnikDozujRecznie();
				case SkladnikTyp.Wyjscia:
					return new SkladnikUstawWyjscia();
				case SkladnikTyp.Opoznienie:
					return new SkladnikOpoznienie();
				case SkladnikTyp.WarunekWejsc:
					return new SkladnikWarunekWejsc();
				case SkladnikTyp.WarunekMasy:
					return new SkladnikWarunekMasy();
				case SkladnikTyp.ActionZeroing:
					return new SkladnikZeruj();
				case SkladnikTyp.ActionTarring:
					return new SkladnikTaruj();
				case SkladnikTyp.ActionSetTare:
					return new SkladnikUstawTare();
				case SkladnikTyp.PodajMase:
					return new SkladnikPodajMase();
				case SkladnikTyp.PodajLiczbePorcji:
					return new SkladnikPodajLiczbePorcji();
				case SkladnikTyp.UstawFlagi:
					return new SkladnikUstawFlagi();
				case SkladnikTyp.WarunekFlag:
					return new SkladnikWarunekFlag();
			}
			// Any type code not listed above yields null, which both factory methods turn into an
			// IOException.
			return null;
		}
		/// <summary>
		/// Tworzy i deserializuje w celu uzyskania skladnika
		/// </summary>
		public static Skladnik CreateFromBinaryReader(BinaryReader reader)
		{
			// The byte is cast without range checks, so an unknown code reaches Create and falls
			// through to the null result.
			SkladnikTyp skltyp = (SkladnikTyp)reader.ReadByte();
			Skladnik skl = Create(skltyp);
			if (skl != null)
			{
				skl.Deserialize(reader);
				return skl;
			}
			else throw new IOException("Nieznany skladnik: " + skltyp);
		}
		public static Skladnik CreateFromStringList(SequentialStringList reader)
		{
			// Parsing ignores case; text that is neither a name nor a number makes Enum.Parse
			// throw before Create is reached.
			SkladnikTyp skltyp = (SkladnikTyp)Enum.Parse(typeof(SkladnikTyp), reader.GetNext(), true);
			Skladnik skl = Create(skltyp);
			if (skl != null)
			{
				skl.SetValues(reader);
				return skl;
			}
			else throw new IOException("Nieznany skladnik: " + skltyp);
		}

		/// <summary>
		/// Zwraca opis skladnika
		/// </summary>
		public override string ToString()
		{
			return AttributeLocalizer.Localize(null, Type.ToString());
		}

		private class TypeDescriptionProviderWrapper : TypeDescriptionProvider
		{
			internal readonly CustomTypeDescriptorWrapper Descriptor;

			public TypeDescriptionProviderWrapper(TypeDescriptionProvider parent, object instance) : base(parent)
			{
				Descriptor = new CustomTypeDescriptorWrapper(parent.GetTypeDescriptor(instance));
			}

			public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
			{
				// The same descriptor is returned for every request, so the flag set through
				// SetTypeBrowsable applies to all property queries for this instance.
				return Descriptor;
			}

			public class CustomTypeDescriptorWrapper : CustomTypeDescriptor
			{
				internal bool IsTypeBrowsable { get; set; }

				public CustomTypeDescriptorWrapper(ICustomTypeDescriptor parent) : base(parent) { }

				public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
				{
					var descriptors = base.GetProperties(attributes);
					// When hidden, every property except the one named "Type" is copied into a new
					// collection; a list without a "Type" entry is returned unchanged.
					if (IsTypeBrowsable)
						return descriptors;

					var typeDescriptor = descriptors.Find("Type", false);
					if (typeDescriptor != null)
					{
						var list = new System.Collections.Generic.List<PropertyDescriptor>();
						foreach (PropertyDescriptor item in descriptors)
						{
							if (!item.Name.Equals("Type"))
								list.Add(item);
						}

						return new PropertyDescriptorCollection(list.ToArray());
					}

					return descriptors;
				}
			}
		}
	}
}
