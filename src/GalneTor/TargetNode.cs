/*
 * Shows an image chosen by an integer index: imageFormat is formatted with the index, the sprite
 * is loaded asynchronously through AssetKit, and the result goes onto this object's own
 * SpriteRenderer or Image, or onto a fresh clone of template added as a tagged child at a random
 * offset. Each UpdateIndex passes the index to the bindingNodes, stores the index and visibility
 * in ModelInfo under keyIndex and keyShow, and fires OnUpdatedState once the load finishes.
 * ResetState returns to defaultIndex and defaultShow and removes tagged children. A separate icon
 * list is loaded from iconFormat's folder and searched by formatted name in GetIcon.
 * TargetNodeBinding applies the same index to another renderer, image or painter.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

namespace GalneTor
{
    [DisallowMultipleComponent]
    [Serializable]
    public class TargetNode : MonoBehaviour
    {
        public string imageFormat;
        /// <summary>
        /// Must contain a '/' followed later by ".png"; otherwise the Substring calls in LoadIcons
        /// throw, and LoadIcons runs in Awake.
        /// </summary>
        public string iconFormat;
        [Space(10)]
        public GameObject template;
        /// <summary>
        /// When true, a reset removes only the last tagged child instead of all of them.
        /// </summary>
        public bool removeSubNodeOneByOne;

        public TargetNodeBinding[] bindingNodes;

        public int defaultIndex = 1;
        public bool defaultShow = true;

        [Space(10)]
        public ModelInfo.ITEMKEY keyIndex = ModelInfo.ITEMKEY.NONE;
        public ModelInfo.ITEMKEY keyShow = ModelInfo.ITEMKEY.NONE;

        [Space(10)]
        public int startIndex = 1;
        [Space(20)]
        public float RandomRangeX = 200f;
        public float RandomRangeY = 100f;

        [Space(20)]
        [SerializeField]
        protected UnityEvent m_OnResetState = new UnityEvent();
        [SerializeField]
        protected UnityEvent m_OnUpdatedSprite = new UnityEvent();

        private string iconPngFormat;
        private Sprite[] m_listIcon;

        /// <summary>
        /// The index of a sidebar's reset item (SidebarKit); none of the methods in this file read it.
        /// </summary>
        public const int INDEX_RESET = 1024;
        private int _index = 0;
        /// <summary>
        /// Set only by ResetState, and read in the load callback to choose defaultShow over forcing
        /// the node visible.
        /// </summary>
        private bool _resetting = false;
        private bool _updating;
        /// <summary>
        /// With a template set, more than this many children stops new clones from being added.
        /// </summary>
        private const int SUB_NODE_MAX_COUNT = 20;

		[Space(10)]
		public bool isScratch;

        /// <summary>
        /// Unity event trigger when the tiem state change.
        /// </summary>
        public UnityEvent OnResetState { get { return m_OnResetState; } }
        public UnityEvent OnUpdatedState { get { return m_OnUpdatedSprite; } }

        public Sprite[] listIcon {
            get { 
                //第一次加载的，则进行加载
                if (m_listIcon == null)
                {
                    // Lazily loads the icons on first access; assigning through the setter first
                    // makes LoadIcons return early.
                    LoadIcons();
                }
                return m_listIcon; 
            }
            set { 
                m_listIcon = value; 
            }
        }

        public bool isUpdating { get {return _updating;} }

        public int curIndex { get { return _index; } }

        private void Awake()
        {
            // The starting index comes from defaultIndex, but no image is loaded until UpdateIndex
            // or ResetState runs.
            _index = defaultIndex;
            _resetting = false;
            LoadIcons();
        }

        /// <summary>
        /// load all images to listIcon
        /// </summary>
        private void LoadIcons()
        {
            // The early return keeps an already loaded or assigned list in place.
            if (m_listIcon != null)
                return;
            //整个字符串的最后一个/的位置
            int formatIndex = iconFormat.LastIndexOf("/");
            //最后一个.png的文件的位置（倒序找png文件的位置）
            int indexPng = iconFormat.LastIndexOf(@".png");
            //获取文件夹路径，名称.png都没有相关信息
            string imageDir = iconFormat.Substring(0, formatIndex);
            //返回值就是文件的名称
            iconPngFormat = iconFormat.Substring(formatIndex + 1, indexPng - formatIndex - 1);
            //加载这个目录下的sprite
            m_listIcon = AssetKit.LoadSprites(imageDir);
        }


        /// <summary>
        ///     根据索引获取对应的贴图
        /// </summary>
        /// <returns>目标贴图的引用</returns>
        /// <param name="indexName">索引</param>
        public Sprite GetIcon(int indexName)
        {
            Sprite target = null;

            //遍历已加载过的所有sprite
            string matchName = string.Format(iconPngFormat, indexName);
            foreach (var item in listIcon)
            {
                //通过格式化的字符串找到目标的序号对应的图片
                if (item.name == matchName)
                {
                    target = item;
                    break;
                }
            }

            // Only indexes strictly inside the expected span are logged. With startIndex 1 and 10
            // icons, a miss is logged for 2 to 10 but not for 1 or 11. The result is null either
            // way.
            if (null == target && indexName > startIndex && indexName < startIndex + listIcon.Length)
            {
                Debug.LogError("GetIcon Error!");
            }

            return target;
        }

        //更新存储的本地信息
        private void KeepInfo()
        {
            Debug.LogFormat("[{0}]\t UpdateIndex : {1}", name, _index);
            // Comparing with 0 means comparing with NONE. The index goes in as a string through
            // the int overload.
            if (keyIndex != 0)
            {
                ModelInfo.Instance.SetInfo(keyIndex, _index);
                Debug.LogWarningFormat("[{0}]\t KeepIndex : {1}", name, _index);
            }
            if (keyShow != 0) 
            {
                // Runs right after the load starts, so the stored visibility is the state from
                // before the load callback changes it.
                ModelInfo.Instance.SetInfo(keyShow, gameObject.activeSelf);
                Debug.LogWarningFormat("[{0}]\t KeepShow : {1}", name, gameObject.activeSelf);
            }
        }
		
        //根据索引更新图片
        private void SetSprite(int index)
        {
			if (string.IsNullOrEmpty (imageFormat)) 
			{
				return;
			}

			// The early return also skips the bindingNodes update below.
			if (null != template && transform.childCount > SUB_NODE_MAX_COUNT) 
			{
				Debug.LogWarning ("Too many sub node!");
				_updating = false;
				return;
			}

			string url = string.Format (imageFormat, index);
			// The callback runs later, after the load, so the code after this statement runs
			// first.
			AssetKit.Instance.StartCoroutine (AssetKit.LoadSpriteAsync (url, (sprite) => {
				Debug.LogFormat("[{0}]\t UpdateImage : {1}", name, url);
				SpriteRenderer sr = null;
				Image im = null;
				if(null != template)
				{
					GameObject subObj = Instantiate(template);
					sr = subObj.GetComponent<SpriteRenderer>();
					// Tagging the clone is how RemoveSubNode later finds it among the children.
					subObj.tag = SUB_TARGET_NODE;
					subObj.transform.SetParent(transform);

					// Random.Range(0, R) lies in [0, R], so the offset lies in [-R/2, R/2]. With
					// RandomRangeX at its default of 200, that is -100 to 100.
					float startX = -RandomRangeX/2f + UnityEngine.Random.Range(0, RandomRangeX);
					float startY = -RandomRangeY/2f + UnityEngine.Random.Range(0, RandomRangeY);
					if(null != sr)
					{
						//两个[-1, 1]区间的数，pixcel转成米
						startX /= 100f;
						startY /= 100f;
					}

					subObj.transform.localPosition = Vector3.zero + new Vector3(startX, startY, 0);
					subObj.transform.rotation = Quaternion.identity;
					subObj.transform.localScale = Vector3.one;

					//检测是否为UGUI的图片对象
					if(null == sr)
					{
						im = subObj.GetComponent<Image>();
						UGUIDrag drag = subObj.GetComponent<UGUIDrag>();
						if(drag)
						{
							//需要保证父控制节点已屏幕中心为中点
							//拖拽脱离的图片的父节点也会显示为范本图片
							drag.dragingParentNode = transform;
						}
					}

					GamePageManager.PlayParticle(EGameParticle.TOGETHER, subObj.transform.position, null, false);
				}
				else 
				{
					sr = GetComponent<SpriteRenderer>();
				}
				if(null != sprite)
				{
					if(null == sr)
					{
						if(null == im)
						{
							im = GetComponent<Image>();
						}
						if(im)
						{
							im.sprite = sprite;
							// SetNativeSize resizes the Image to the sprite's own pixel size.
							im.SetNativeSize();
						}
					}
					else
					{
						sr.sprite = sprite;
					}
					if(_resetting)
					{
						UpdateShow(defaultShow);
					}
					else
					{
						//注意 在加载完成之前 就已经隐藏了 瞬间出现之后 如果不是重置 不应该继续隐藏
						UpdateShow(true);
					}

				}
				else 
				{
					// A failed or empty load hides the node.
					UpdateShow (false);
				}
				
				_resetting = false;
                _updating = false;

                OnUpdatedState.Invoke();
			}));

			// Bindings are updated at once with the same index, without waiting for this node's
			// sprite.
			foreach (var item in bindingNodes)
			{
				item.UpdateIndex(index);
			}
        }

		//根据索引更新图片(还需要更新擦涂层)
		private void SetScratch(int index){
			
		}

        /// <summary>
        /// Updates the index of the image.
        /// </summary>
        /// <param name="index">Index.</param>
        public void UpdateIndex(int index)
        {
            _index = index;
            // Cleared by the load callback or by the too-many-children guard in SetSprite.
            _updating = true;
			if (isScratch) 
			{
				SetScratch (index);
			}
			else 
			{
				SetSprite (index);
			}
            KeepInfo();
        }

        /// <summary>
        /// Updates the display state.
        /// </summary>
        public void UpdateShow(bool visible)
        {
            // SetActive is called only when the state actually changes.
            if (gameObject.activeSelf != visible)
            {
                gameObject.SetActive(visible);
            }
        }

        private const string SUB_TARGET_NODE = "SUB_TARGET_NODE";
        private void RemoveSubNode()
        {
            // Walks backwards because DestroyImmediate removes the child at once and would shift
            // the later indexes. With removeSubNodeOneByOne set, only the highest-index tagged
            // child is removed.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Transform child = transform.GetChild(i);
                if (child.tag == SUB_TARGET_NODE)
                {
                    DestroyImmediate(transform.GetChild(i).gameObject, false);
                    if (removeSubNodeOneByOne)
                        break;
                }
            }
        }

        /// <summary>
        /// Resets the state.
        /// </summary>
        public void ResetState()
        {
            // Without a template, the flag lets the coming load callback apply defaultShow instead
            // of forcing the node visible.
            _resetting = true;
            if (null == template)
            {
                UpdateShow(defaultShow);
                UpdateIndex(defaultIndex);
            }
            else
            {
                // With a template, no image is reloaded: the index is reset and stored, and the
                // clones are removed below.
                _resetting = false;
                _index = defaultIndex;

                KeepInfo();
                if (!removeSubNodeOneByOne)
                {
                    UpdateShow(defaultShow);
                }else if (transform.childCount == 0)
                {
                    UpdateShow(defaultShow);
                }
            }

            // Also runs in the template-free path, removing any tagged children found there.
            RemoveSubNode();

            OnResetState.Invoke();

            Debug.LogFormat ("[{0}] reset state.", gameObject.name);
        }

        public void PlayParticleEffect()
        {
            // A "points" child gives one particle per point. Otherwise, only a node without a
            // template plays one particle at its own position.
            var root = transform.Find("points");
            if (null != root)
            {
                for (int i = 0; i < root.childCount; i++)
                {
                    var node = root.GetChild(i);
                    GamePageManager.PlayParticle(EGameParticle.TOGETHER, node.position, null, true);
                }
            }
            else if (null == template)
            {
                GamePageManager.PlayParticle(EGameParticle.TOGETHER, transform.position, null, false);
            }
        }
    }

    [Serializable]
    public class TargetNodeBinding : MonoBehaviour
    {
        public string imageFormat;

        public void UpdateIndex(int index)
        {
            // An empty format leaves the binding untouched.
            if (string.IsNullOrEmpty(imageFormat))
            {
                return;
            }

            string url = string.Format(imageFormat, index);
            AssetKit.Instance.StartCoroutine
                (AssetKit.LoadSpriteAsync(url,
                    (newSprite) =>
                    {
                        if (null == newSprite)
                        {
                            // A missing sprite hides the binding object.
                            gameObject.SetActive(false);
                        }
                        else
                        {
                            var spriteRenderer = GetComponent<SpriteRenderer>();
                            var itemImage = GetComponent<Image>();
                            // A SpriteRenderer takes priority, then an Image, then a
                            // RenderTexturePainter.
                            if (null != spriteRenderer)
                            {
                                spriteRenderer.sprite = newSprite;
                            }
                            else if (null != itemImage)
                            {
                                itemImage.sprite = newSprite;
                            }
                            else
                            {
                                var p = GetComponent<RenderTexturePainter>();
                                if (null != p)
                                {
                                    // DrawImage painters take the texture as their source, and
                                    // line painters take it as their mask. Other paint types are
                                    // left unchanged, though the object is still activated.
                                    if (p.paintType == RenderTexturePainter.PaintType.DrawImage)
                                    {
                                        p.sourceTexture = newSprite.texture;
                                    }
                                    else if (p.paintType == RenderTexturePainter.PaintType.DrawLine ||
                                        p.paintType == RenderTexturePainter.PaintType.DrawColorfulLine)
                                    {
                                        p.maskTexture = newSprite.texture;
                                    }
                                }
                            }
                            gameObject.SetActive(true);

                            Debug.Log("[Binding] update:" + url);
                        }
                    }
                )
            );
        }

    }
}
