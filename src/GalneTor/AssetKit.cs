/*
 * Loads sprites and textures, either synchronously from Resources or asynchronously through WWW
 * coroutines from paths under FileUtil.streamingAssetPath, and offers a lazily created singleton
 * component. Callers must run the async methods with StartCoroutine. Each reports its result
 * through an optional callback and passes null when the download reports an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalneTor
{
    public class AssetKit : MonoBehaviour
    {
        //--------------------------------------------------------------------
        // helper
        //
        private static AssetKit m_instance = null;
        /// <summary>
        /// When no instance exists, it creates a GameObject and returns the added component;
        /// AddComponent runs Awake, which records it as m_instance.
        /// </summary>
        public static AssetKit Instance
        {
	        get 
            {
              if (m_instance == null)
              {
                  GameObject obj = new GameObject("[AssetKit]");
                  return obj.AddComponent<AssetKit>();
              }
              return m_instance;
	        }
        }

        private void Awake()
        {
            // A second AssetKit destroys its whole GameObject and keeps the first one.
            if (m_instance != null)
            {
                GameObject.Destroy(this.gameObject);
                return;
            }
            m_instance = this;
        }

        public static Sprite[] LoadSprites(string atlasPath)
        {
            return Resources.LoadAll<Sprite>(atlasPath);
        }

        /// <summary>
        /// Linear search that returns the first sprite whose name matches exactly; returns null for
        /// a null array or when nothing matches.
        /// </summary>
        public static Sprite GetSprite(Sprite[] sprites, string name)
        {
            if(null == sprites) { return null; }

            foreach (Sprite s in sprites)
            {
                if (s.name == name)
                {
                    return s;
                }
            }

            return null;
        }

        public static Texture2D[] LoadTextures(string atlasPath)
        {
            return Resources.LoadAll(atlasPath, typeof(Texture2D)).Cast<Texture2D>().ToArray();
        }

        /// <summary>
        /// Same search as GetSprite: the first exact name match, or null.
        /// </summary>
        public static Texture2D GetTexture(Texture2D[] textures, string name)
        {
            if(null == textures) { return null; }

            foreach (Texture2D texture in textures)
            {
                if (texture.name == name)
                {
                    return texture;
                }
            }

            return null;
        }

        //--------------------------------------------------------------------
        //
        // WWW.texture vs WWW.textureNonReadable
        // Download file:///android_asset/demo.unity3d
        //
        public static IEnumerator LoadSpriteAsync(string url, Action<Sprite> callBack = null)
        {
            // The url is appended directly to the streaming-assets path, so it must carry any
            // separator it needs.
            WWW www = new WWW(FileUtil.streamingAssetPath + url);
            yield return www;

            if (www.isDone)
            {
                Sprite sprite = null;
                // An empty error string counts as success, the same as null.
                if ((www.error == null) || (www.error.Length == 0))
                {
                    Texture2D texture = www.textureNonReadable;
                    texture.wrapMode = TextureWrapMode.Clamp;
                    // The sprite covers the whole texture, pivots at its centre, uses 100 pixels
                    // per unit and a full-rect mesh.
                    sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), 0.5f * Vector2.one, 100f, 0, SpriteMeshType.FullRect);
                    texture.name = url;
                }
                else
                {
                    Debug.LogWarningFormat("Load Error: [{0}]", url);                    
                }

                if(null != callBack)
                {
                    callBack(sprite);
                }
            }

            www.Dispose();
        }

        public static IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, Action<Texture2D> callBack = null)
        {
            WWW www = new WWW(FileUtil.streamingAssetPath + url);
            yield return www;

            if (www.isDone)
            {
                // Clear previous texture
                if(sr) { 
                    // Only a sprite that is not packed is destroyed together with its texture;
                    // otherwise the reference is just cleared. Either way the old sprite is gone
                    // before the new one is checked, so on an error the renderer is left empty.
                    if(sr.sprite && !sr.sprite.packed && sr.sprite.texture) {
                        GameObject.DestroyImmediate(sr.sprite.texture, false);
                        GameObject.DestroyImmediate(sr.sprite, false);
                    } else {
                        sr.sprite = null;
                    }
                }
                if ((www.error == null) || (www.error.Length == 0))
                {
                    Texture2D texture = www.textureNonReadable;
                    texture.wrapMode = TextureWrapMode.Clamp;

                    if(sr) 
                    {
                        sr.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), 0.5f * Vector2.one, 100f, 0, SpriteMeshType.FullRect);    
                    }
                    // The callback receives the texture even when sr is null.
                    texture.name = url;
                    if(null != callBack)
                    {
                        callBack(texture);
                    }
                }
                else if(null != callBack)
                {
                    callBack(null);
                }
            }

            www.Dispose();
        }

        public static IEnumerator LoadTextureAsync(string url, Action<Texture2D> callBack = null)
        {
            WWW www = new WWW(FileUtil.streamingAssetPath + url);
            yield return www;

            if (www.isDone)
            {
                if ((www.error == null) || (www.error.Length == 0))
                {
                    Texture2D texture = www.textureNonReadable;
                    texture.wrapMode = TextureWrapMode.Clamp;
                    texture.name = url;

                    if(null != callBack)
                    {
                        callBack(texture);
                    }
                }
                else
                {
                    // On an error the message and url are printed, and the callback receives null.
                    MonoBehaviour.print(www.error + "[" + url + "]");
                    if(null != callBack)
                    {
                        callBack(null);
                    }
                }
            }

            www.Dispose();
        }
    }
}
