/*
 * Loads assets with Resources.Load and serves late-bound sprite atlases, answering
 * SpriteAtlasManager.atlasRequested from a cache keyed by tag. Initialize only lowers the frame
 * rate on low-memory devices before calling back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

namespace DrataVia
{
    public class ResourcesManagerBundles : IResourcesManager
    {
        public event Action<float> Progress = delegate { };
#pragma warning disable 649

        private AssetBundle _bundle;
        private ICoroutine _coroutine;
        private string packName;
        #pragma warning restore 649
        
        private Dictionary<string, SpriteAtlas> _atlasesCache = new Dictionary<string, SpriteAtlas>();

        public ResourcesManagerBundles(ICoroutine coroutine)
        {
            _coroutine = coroutine;
            // Subscribing here means atlas requests are handled from construction on.
            SpriteAtlasManager.atlasRequested += RequestAtlas;
        }

        private void RequestAtlas(string tag, Action<SpriteAtlas> callback)
        {
            SpriteAtlas sa = null;

            // The first request for a tag loads and caches the atlas; a null from Resources.Load
            // for a missing atlas is cached too.
            if (!_atlasesCache.ContainsKey(tag))
            {
                sa = Load<SpriteAtlas>(tag);
                _atlasesCache.Add(tag, sa);
            }
            else
            {
                sa = _atlasesCache[tag];
            }

            callback(sa);
        }

        public void Initialize(Action callback)
        {
            //lower the frame rate if the device has little memory
            if (SystemInfo.systemMemorySize < 1500)
                Application.targetFrameRate = 30;

            callback();
        }

        public T Load<T>(string name) where T : UnityEngine.Object
        {
            return Resources.Load<T>(name);
        }

        public UnityEngine.Object Load(string name, Type t)
        {
            return Resources.Load(name, t);
        }

        public void Release()
        {
            if (_bundle != null)
            {
                // Unload(true) also destroys objects loaded from the bundle.
                _bundle.Unload(true);
            }
            GC.Collect();
        }
    }
}
