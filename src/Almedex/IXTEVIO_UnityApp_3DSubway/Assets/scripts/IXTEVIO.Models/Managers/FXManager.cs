/*
 * Pools visual-effect items so effects are reused instead of spawned on demand. On Start a
 * coroutine creates, for each configured FXAsset, Count copies of its prefab, one asset per frame,
 * and files them under the prefab's Alias. GetFXByAlias hands out the first idle item for an alias
 * or, when all are busy, the one with the largest Age. Instance finds an FXManager already in the
 * scene or creates one on a new GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IXTEVIO.Models
{
    public class FXManager : MonoBehaviour
    {
        private static FXManager _instance;

        public FXAsset[] FXAssetList;

        private Dictionary<string, FXItem[]> _preloadedFXs = new Dictionary<string, FXItem[]>();
        private bool _initialized;

        public static FXManager Instance
        {
            get
            {
                // Unity overloads the bool conversion, so a destroyed FXManager also counts as
                // missing and is looked up again.
                if (!_instance)
                {
                    _instance = FindObjectOfType<FXManager>();
                }
                if (!_instance)
                {
                    GameObject go = new GameObject("FXManager");
                    _instance = go.AddComponent<FXManager>();
                }
                return _instance;
            }
        }

        private void Start()
        {
            if (_initialized == false)
            {
                _preloadedFXs = new Dictionary<string, FXItem[]>();

                StartCoroutine(LowHicupLoadingFX());
            }
        }

        private IEnumerator LowHicupLoadingFX()
        {
            for (int i = 0; i < FXAssetList.Length; i++)
            {
                FXAsset asset = FXAssetList[i];
                FXItem[] fxs = new FXItem[asset.Count];
                for (int x = 0; x < asset.Count; x++)
                {
                    fxs[x] = Instantiate(asset.Prefab) as FXItem;
                }
                _preloadedFXs[asset.Prefab.Alias] = fxs;

                // Yielding after each asset spreads the instantiation across frames. Aliases not
                // yet reached are absent, so GetFXByAlias returns null for them until loading gets
                // there.
                yield return null;
            }
            _initialized = true;
            yield return null;
        }

        public FXItem GetFXByAlias(string alias)
        {
            if (_preloadedFXs.ContainsKey(alias) == false)
            {
                return null;
            }

            FXItem[] fxs = _preloadedFXs[alias];
            FXItem older = null;
            float age = 0;
            for (int i = 0; i < fxs.Length; i++)
            {
                FXItem fx = fxs[i];
                if (fx.IsBusy == false)
                {
                    return fx;
                }
                // With >= and age starting at 0, the last item among equally old ones wins. For
                // example, busy items aged 2, 5 and 5 return the third.
                if (fx.Age >= age)
                {
                    age = fx.Age;
                    older = fx;
                }
            }

            return older;
        }
    }
}
