/*
 * Loads the "store-listing" text asset from Resources, deserializes it with MiniJSON and builds
 * one list of StoreListingItem per store category. Categories such as Shirt or Eyes are split into
 * male and female lists by each entry's Target, while Hat, Hair, Mask, Glasses, Nose and EyeBrows
 * stay in a single list. GetStoreListingOf maps an ItemTypes value and a gender flag to the
 * matching list, and GetDetailOf and GetPriceOf search that list by ID. Parse must run before any
 * lookup; until then, or when a JSON key is absent, the lists are null and lookups return null or
 * a price of 0.
 */
using System.Collections.Generic;
using UnityEngine;

using IXTEVIO.Models;
using CodeStage.AntiCheat.ObscuredTypes;

namespace IXTEVIO.Models
{
    public class StoreListingParser
    {
        /// <summary>
        /// Single lists for categories not split by gender; each is null until Parse runs, and
        /// stays null if the JSON has no matching key.
        /// </summary>
        public List<StoreListingItem> HatItems;
        public List<StoreListingItem> HairItems;
        public List<StoreListingItem> MaskItems;
        public List<StoreListingItem> GlassesItems;

        public List<StoreListingItem> NoseItems;
        public List<StoreListingItem> EyebrowsItems;

        /// <summary>
        /// M_/F_ pairs are filled by the two-list InitList overload: entries whose Target is Male
        /// go to M_, and every other Target value goes to F_.
        /// </summary>
        public List<StoreListingItem> M_BottomItems;
        public List<StoreListingItem> F_BottomItems;

        public List<StoreListingItem> M_MouthItems;
        public List<StoreListingItem> F_MouthItems;

        public List<StoreListingItem> M_EyesItems;
        public List<StoreListingItem> F_EyesItems;

        public List<StoreListingItem> M_FaceItems;
        public List<StoreListingItem> F_FaceItems;

        public List<StoreListingItem> M_ShirtItems;
        public List<StoreListingItem> F_ShirtItems;

        public List<StoreListingItem> M_GlovesItems;
        public List<StoreListingItem> F_GlovesItems;

        public List<StoreListingItem> M_SocksItems;
        public List<StoreListingItem> F_SocksItems;

        public List<StoreListingItem> M_ShoesItems;
        public List<StoreListingItem> F_ShoesItems;

        /// <summary>
        /// Reads the JSON array under key and routes each parsed entry by its Target, with Male
        /// going to mList and any other value, including unexpected ones, to fList. A missing key
        /// leaves both lists null rather than empty. If the value is not a list of objects, the
        /// casts throw InvalidCastException.
        /// </summary>
        void InitList(Dictionary<string, object> root, string key, ItemTypes type,
							out List<StoreListingItem> mList, out List<StoreListingItem> fList)
        {
			if (!root.ContainsKey (key)) {
				mList = null; fList = null;
				return;
			}
			var strs = (List<object>)root [key];

			mList = new List<StoreListingItem> ();
			fList = new List<StoreListingItem> ();
			for (int i = 0; i < strs.Count; i++) {
				var def = (Dictionary<string, object>)strs [i];
				StoreListingItem detail = InitItem (def, type);
				if (detail.Target == ItemTarget.Male) {
					mList.Add (detail);
				} else {
					fList.Add (detail);
				}
			}
        }

		/// <summary>
		/// Same as the split overload but keeps every entry in one list, presized to the array's
		/// count; a missing key yields null.
		/// </summary>
		void InitList(Dictionary<string, object> root, string key, ItemTypes type,
							out List<StoreListingItem> lst)
		{
			if (!root.ContainsKey (key)) {
				lst = null;
				return;
			}
			var strs = (List<object>)root [key];

			lst = new List<StoreListingItem> (strs.Count);
			for (int i = 0; i < strs.Count; i++) {
				var def = (Dictionary<string, object>)strs [i];
                StoreListingItem detail = InitItem (def, type);
				lst.Add (detail);
			}
		}


        /// <summary>
        /// Reassigns every list field, so a second call replaces all lists with freshly parsed
        /// ones. Resources.Load returns null when the asset is not found, and reading jsonData.text
        /// would then throw.
        /// </summary>
        public void Parse()
        {
			TextAsset jsonData = Resources.Load<TextAsset>("store-listing");
			// The "as" cast yields null when the top-level JSON is not an object, and the
			// ContainsKey call in the first InitList would then throw.
			Dictionary<string, object> root = MiniJSON.Json.Deserialize (jsonData.text) as Dictionary<string, object>;

			InitList (root, "Hat", ItemTypes.Hat, out HatItems);
            InitList(root, "Mask", ItemTypes.Mask, out MaskItems);
			InitList (root, "Hair", ItemTypes.Hair, out HairItems);
            InitList(root, "Glasses", ItemTypes.Glasses, out GlassesItems);
            InitList(root, "Nose", ItemTypes.Nose, out NoseItems);

			// The JSON key is "Head", but the items are typed and stored as Face.
			InitList(root, "Head", ItemTypes.Face, out M_FaceItems, out F_FaceItems);
            InitList(root, "EyeBrows", ItemTypes.EyeBrows, out EyebrowsItems);
			InitList(root, "Shirt", ItemTypes.Shirt, out M_ShirtItems, out F_ShirtItems);
            InitList(root, "Gloves", ItemTypes.Gloves, out M_GlovesItems, out F_GlovesItems);
            InitList(root, "Bottom", ItemTypes.Bottom, out M_BottomItems, out F_BottomItems);
            InitList(root, "Mouth", ItemTypes.Mouth, out M_MouthItems, out F_MouthItems);
            InitList(root, "Eyes", ItemTypes.Eyes, out M_EyesItems, out F_EyesItems);
            InitList(root, "Socks", ItemTypes.Socks, out M_SocksItems, out F_SocksItems);
            InitList(root, "Shoes", ItemTypes.Shoes, out M_ShoesItems, out F_ShoesItems);

            // Lets Unity release loaded assets that are no longer referenced.
            Resources.UnloadUnusedAssets();
        }

		/// <summary>
		/// Chooses the list the same way GetStoreListingOf does and returns the first entry whose
		/// ID matches. An unknown ID, a null list or a type not covered by the switch all return 0,
		/// so a 0 result does not distinguish a free item from a missing one.
		/// </summary>
		public ObscuredInt GetPriceOf(string itemId, ItemTypes type, bool forMale)
		{
			ObscuredInt price = 0;
            List<StoreListingItem> lst = null;

            switch (type)
            {
                case ItemTypes.Hat: lst = HatItems; break;
                case ItemTypes.Hair: lst = HairItems; break;
                case ItemTypes.Glasses: lst = GlassesItems; break;
                case ItemTypes.Face: lst = forMale ? M_FaceItems : F_FaceItems; break;
                case ItemTypes.EyeBrows: lst = EyebrowsItems; break;
                case ItemTypes.Eyes: lst = forMale ? M_EyesItems : F_EyesItems; break;
                case ItemTypes.Nose: lst = NoseItems;break;
                case ItemTypes.Mouth: lst = forMale ? M_MouthItems : F_MouthItems; break;
                case ItemTypes.Shirt: lst = forMale ? M_ShirtItems : F_ShirtItems; break;
                case ItemTypes.Gloves: lst = forMale ? M_GlovesItems : F_GlovesItems;break;
                case ItemTypes.Bottom: lst = forMale ? M_BottomItems : F_BottomItems;break;
                case ItemTypes.Socks: lst = forMale ? M_SocksItems : F_SocksItems;break;
                case ItemTypes.Shoes: lst = forMale ? M_ShoesItems : F_ShoesItems;break;
                case ItemTypes.Mask: lst = MaskItems;break;
            }

            if (lst != null)
			{
                for (int i = 0; i < lst.Count; i++)
				{
					var info = lst[i];
					string id = info.ID;
					if(id == itemId)
					{
						// Price is unsigned; in an unchecked context a value above int.MaxValue
						// wraps negative, for example 3000000000 becomes -1294967296.
						price = (int)(uint)info.Price;
						break;
					}
				}
			}
				
			return price;
		}

        /// <summary>
        /// Every entry must carry id, price, target, colors, locked and uLvl: a missing key throws
        /// KeyNotFoundException and non-numeric text throws FormatException, which aborts the whole
        /// Parse. Values go through ToString before parsing, so the numeric type MiniJSON produced
        /// does not matter as long as its text is an integer.
        /// </summary>
        StoreListingItem InitItem(Dictionary<string, object> definition, ItemTypes type)
        {
            //id, price, target
            string id = definition["id"].ToString ();
			// A negative price such as "-1" makes uint.Parse throw OverflowException.
			uint price = uint.Parse(definition ["price"].ToString());
			ItemTarget target = (ItemTarget)int.Parse(definition ["target"].ToString());
            ItemColors colors = (ItemColors)int.Parse(definition["colors"].ToString());

            // A JSON boolean deserializes to bool, and its ToString gives "True" or "False", which
            // bool.Parse accepts.
            bool locked = bool.Parse(definition["locked"].ToString());
            int level = int.Parse(definition["uLvl"].ToString());

			return new StoreListingItem {
				ID = id, Price = price,
				Target = target,
				Colors = colors,
				Locked = locked,
				UnlockedLevel = level,
                Type = type
			};
        }

		/// <summary>
		/// Returns the parser's own list, not a copy, so anything a caller inserts is seen by later
		/// GetDetailOf and GetPriceOf calls. The gender flag matters only for split categories;
		/// types not in the switch, or lists Parse left unfilled, give null.
		/// </summary>
		public List<StoreListingItem> GetStoreListingOf(ItemTypes type, bool forMale)
		{
            switch (type)
            {
                case ItemTypes.Hat: return HatItems;
                case ItemTypes.Hair: return HairItems;
                case ItemTypes.Glasses: return GlassesItems;
                case ItemTypes.Face: return forMale ? M_FaceItems : F_FaceItems;
                case ItemTypes.EyeBrows: return EyebrowsItems;
                case ItemTypes.Eyes: return forMale ? M_EyesItems : F_EyesItems;
                case ItemTypes.Nose: return NoseItems;
                case ItemTypes.Mouth: return forMale ? M_MouthItems : F_MouthItems;
                case ItemTypes.Shirt: return forMale ? M_ShirtItems : F_ShirtItems;
                case ItemTypes.Gloves: return forMale ? M_GlovesItems : F_GlovesItems;
                case ItemTypes.Bottom: return forMale ? M_BottomItems : F_BottomItems;
                case ItemTypes.Socks: return forMale ? M_SocksItems : F_SocksItems;
                case ItemTypes.Shoes: return forMale ? M_ShoesItems : F_ShoesItems;
                case ItemTypes.Mask: return MaskItems;
            }

			return null;
		}

		/// <summary>
		/// Linear search by exact, case-sensitive ID; if IDs repeat, the first match wins, and a
		/// missing ID or list gives null.
		/// </summary>
		public StoreListingItem GetDetailOf(string itemId, ItemTypes type, bool forMale)
		{
            var source = GetStoreListingOf(type, forMale);
			if (source != null) {
				for (int i = 0; i < source.Count; i ++) {
					StoreListingItem detail = source[i];
					if (detail.ID == itemId) {
						return detail;
					}
				}
			}
			return null;
		}

    }
}
