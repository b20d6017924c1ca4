/*
 * Dictionary whose indexer returns DefaultValue instead of throwing for a missing key.
 */
using System.Collections.Generic;

namespace CnvSolsavanXmlAdvanced.Services
{
	internal sealed class DictionaryWithDefault<Tkey, TValue> : Dictionary<Tkey, TValue>
	{
		internal TValue DefaultValue { get; set; }

		internal DictionaryWithDefault(TValue defaultValue)
		{
			DefaultValue = defaultValue;
		}

		/// <summary>
		/// The indexer hides the base one with new, so the default applies only through a reference
		/// typed as DictionaryWithDefault.
		/// </summary>
		public new TValue this[Tkey key]
		{
			get { return TryGetValue(key, out var value) ? value : DefaultValue; }
			set { base[key] = value; }
		}
	}
}
