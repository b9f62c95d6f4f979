/*
 * Caches assets from an ILoader, keyed by name CRC. The indexer returns a cached or pending
 * handle, and starts a load only when there is neither. Pending handles are polled whenever
 * LoadFinished or Resources is read, and successful loads move into a cache that holds the asset
 * strongly but the handle only weakly. RemoveUnused unloads assets whose handles have all been
 * collected, and the resident list holds handles so their assets stay cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;

namespace MapSystem
{
    public class ResourceDictionary
    {
        /// <summary>
        /// Load returns a handle that Update advances until Finished, and Unload releases an asset
        /// by CRC.
        /// </summary>
        public interface ILoader
        {
            Resource Load(uint crc, Type type);

            void Unload(uint crc, Object asset);

            void Update(Resource resource);
        }

        public class Resource
        {
            private readonly uint crc;
            private readonly int hashCode;

            private Object asset;

            private bool finished;

            private bool error;

            public Resource(uint crc, int hashCode)
            {
                this.crc = crc;
                this.hashCode = hashCode;
                finished = false;
                error = false;
            }

            /// <summary>
            /// The hash comes from the eight-digit lowercase hex form of the CRC, so 255 hashes
            /// "000000ff".
            /// </summary>
            public Resource(uint crc)
                : this(crc, crc.ToString("x8").GetHashCode())
            {
            }

            public uint NameCRC
            {
                get
                {
                    return crc;
                }
            }

            public int HashCode
            {
                get
                {
                    return hashCode;
                }
            }

            public Object Asset
            {
                get
                {
                    return asset;
                }
                set
                {
                    asset = value;
                }
            }

            public bool Error
            {
                get
                {
                    return error;
                }
                set
                {
                    error = value;
                }
            }
            
            public bool Finished
            {
                get
                {
                    return finished;
                }
                set
                {
                    finished = value;
                }
            }
        }

        /// <summary>
        /// Cache entry for a successful load: the strong asset reference keeps the asset, while the
        /// weak handle reference lets the entry count as unused once no handle remains reachable.
        /// </summary>
        private class ResourceInfo
        {
            private readonly Object asset;

            private readonly WeakReference wr;

            public ResourceInfo(Resource resource)
            {
                asset = resource.Asset;
                wr = new WeakReference(resource);
            }

            public Object Asset
            {
                get
                {
                    return asset;
                }
            }

            public WeakReference WeakReference
            {
                get
                {
                    return wr;
                }
            }
        }

        private readonly ILoader loader;

        private System.Type type;

        /// <summary>
        /// Only finished loads without errors, keyed by CRC.
        /// </summary>
        private Dictionary<uint, ResourceInfo> loadedResources = new Dictionary<uint, ResourceInfo>();

        /// <summary>
        /// Strong references that keep selected handles, and so their assets, from counting as
        /// unused.
        /// </summary>
        private List<Resource> residentResources = new List<Resource>();

        /// <summary>
        /// Pending handles in request order.
        /// </summary>
        private LinkedList<Resource> resourcesToLoad = new LinkedList<Resource>();

        public ResourceDictionary(ILoader loader, System.Type type)
        {
            this.loader = loader;
            this.type = type;
        }

        public event Action OnLoadRequest;

        private Resource FindResourceToLoadByNameCRC(uint crc)
        {
            return resourcesToLoad.FirstOrDefault(resource => crc == resource.NameCRC);
        }

        public void AddResidentResource(uint crc)
        {
            residentResources.Add(this[crc]);
        }

        public void ClearResidentResources()
        {
            residentResources.Clear();
        }

        /// <summary>
        /// Checks finished loads first, then pending ones, and starts a load only after both miss,
        /// so repeated lookups of one CRC share a single request. A failed load is neither pending
        /// nor cached, so the next lookup retries it.
        /// </summary>
        public Resource this[uint crc]
        {
            get
            {
                if (loadedResources.ContainsKey(crc))
                {
                    var resource = loadedResources[crc].WeakReference.Target as Resource;
                    if (resource == null)
                    {
                        // The handle was collected but the asset is still cached, so a finished
                        // handle is rebuilt and stored back in the same weak reference for later
                        // lookups to share; Error uses Unity's null check, which is also true for
                        // a destroyed asset.
                        resource = new Resource(crc);
                        resource.Asset = loadedResources[crc].Asset;
                        resource.Error = resource.Asset == null;
                        resource.Finished = true;
                        loadedResources[crc].WeakReference.Target = resource;
                    }
                    return resource;
                }

                Resource resourceToLoad = FindResourceToLoadByNameCRC(crc);
                if (resourceToLoad != null)
                {
                    return resourceToLoad; 
                }

                return Load(crc);
            }
        }

        private void UpdateLoading()
        {
            {
                var node = resourcesToLoad.First;
                while (node != null)
                {
                    // Next is read before the node may be removed.
                    var temp = node.Next;

                    var resource = node.Value;
                    var crc = resource.NameCRC;
                    loader.Update(resource);
                    if (resource.Finished)
                    {
                        // Failed loads leave the queue without being cached.
                        if (!resource.Error)
                        {
                            ResourceInfo resourceInfo = new ResourceInfo(resource);

                            loadedResources.Add(crc, resourceInfo);
                        }

                        resourcesToLoad.Remove(node);
                    }

                    node = temp;
                }
            }
        }

        private Resource Load(uint crc)
        {
            Resource resource = loader.Load(crc, type);

            resourcesToLoad.AddLast(resource);

            // Raised after queueing, so handlers see the request already pending.
            if (OnLoadRequest != null)
            {
                OnLoadRequest();
            }

            return resource;
        }

        public bool LoadFinished
        {
            get
            {
                // Reading this property also polls the loader.
                UpdateLoading();
                return !resourcesToLoad.Any();
            }
        }

        private void Clear()
        {
            // Drops resident handles and polls once so loads that have just finished are cached,
            // then unloads everything pending or cached, including assets whose handles are still
            // held elsewhere.
            residentResources.Clear();
            UpdateLoading();

            foreach (var resource in resourcesToLoad)
            {
                loader.Unload(resource.NameCRC, resource.Asset);
            }
            resourcesToLoad.Clear();

            foreach (var kvp in loadedResources)
            {
                loader.Unload(kvp.Key, kvp.Value.Asset);
            }
            loadedResources.Clear();
        }

        private void RemoveUnusedImmediate()
        {
            // Forces a collection so weak references to unreachable handles are cleared before the
            // scan.
            GC.Collect();
            RemoveUnused();
        }

        /// <returns>Whether any resource is unloaded.</returns>
        public bool RemoveUnused()
        {
            // Copied with ToList because entries are removed from the dictionary inside the loop.
            var asserToRemove =
                loadedResources.Where(kvp => (kvp.Value.WeakReference.Target as Resource) == null).ToList();
            foreach (var kvp in asserToRemove)
            {
                loader.Unload(kvp.Key, kvp.Value.Asset);
                loadedResources.Remove(kvp.Key);
            }
            return asserToRemove.Any();
        }

        public IEnumerable<Resource> Resources
        {
            get
            {
                UpdateLoading();
                // Lazy: the dictionary is read only when the result is enumerated, and enumerating
                // while it changes throws.
                return loadedResources.Values.Select(resourceInfo => resourceInfo.WeakReference.Target as Resource).Where(resource => resource != null);
            }
        }
    }
}
