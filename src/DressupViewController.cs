/*
 * Shows the dress-up model. At Start, a stored makeup clone, if present, replaces the default
 * makeup item under tranLayerMakeup; if none is stored, the default item is shown instead. On
 * enter, the model moves in and plays a voice line. GetModel gives a copy of the model drawn on
 * the UI layer, which the manager places into the end storyboard.
 */
using UnityEngine;
using GalneTor;

public class DressupViewController : BaseView
{

    [Space]
    public ActionKit kitModel;
    public GameObject layerModel;

    public Transform tranLayerMakeup;
    public GameObject subItemMakeup;

    void Start()
    {
        // The stored object is cloned again and reset to the parent's local origin, unit scale and
        // zero rotation so it lines up with the layer.
        GameObject makeup = GameData.Instance.GetObject(ModelInfo.CLONE_MODEL_MAKEUP);
        if (null != makeup)
        {
            subItemMakeup.SetActive(false);

            makeup = GameData.Instance.CloneObject(makeup, ModelInfo.CLONE_MODEL_MAKEUP, false);
            makeup.SetActive(true);

            Transform cloneTran = makeup.transform;
            cloneTran.SetParent(tranLayerMakeup);
            cloneTran.localEulerAngles = Vector3.zero;
            cloneTran.localPosition = Vector3.zero;
            cloneTran.localScale = Vector3.one;
        }
        else
        {
            subItemMakeup.SetActive(true);
        }
    }

    public void OnEnter()
    {

        kitModel.MoveIn(1f, delegate {
            AudioManager.Instance.PlaySoundEffect("lv4/1", 1f, 0f);
        });
    }

    public void OnExit()
    {

    }

    public GameObject GetModel()
    {
        // After cloning the model layer, the stored player clone entry is removed.
        GameObject obj = GalneTor.GameData.Instance.CloneObject(layerModel, ModelInfo.CLONE_MODEL_PLAYER, false);
        GalneTor.GameData.Instance.RemoveObject(ModelInfo.CLONE_MODEL_PLAYER, false);

        // Every sprite in the copy moves to the "UI" sorting layer and 300 is added to its order,
        // keeping the sprites' relative order, e.g. orders 2 and 5 become 302 and 305.
        SpriteRenderer[] sprites = obj.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sp in sprites)
        {
            sp.sortingLayerName = "UI";
            sp.sortingOrder += 300;
        }

        // DestroyImmediate removes the copy's PreloadKit components at once, before the caller
        // reparents it.
        PreloadKit[] kits = obj.GetComponentsInChildren<PreloadKit>();
        foreach (PreloadKit kit in kits)
        {
            GameObject.DestroyImmediate(kit);
        }

        return obj;
    }

}
