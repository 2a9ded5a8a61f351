/*
 * Plain data record for one store entry, filled by StoreListingParser.InitItem, with price and
 * unlock level held as ObscuredUInt and ObscuredInt.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace IXTEVIO.Models
{
	public class StoreListingItem
	{
		public string ID { get; set; }
		public ItemTarget Target { get; set; }
		public ItemColors Colors { get; set; }
        public ItemTypes Type { get; set; }
		public ObscuredUInt Price { get; set; }
		public bool Locked { get; set; }
		public ObscuredInt UnlockedLevel { get; set; }
	}
}
