/*
 * Sizes and colors a gate-shaped area that slides across the road, reusing BallLR's side-to-side
 * fields. Its empty Start keeps BallLR's ball spawning from running, so nothing appears until
 * InitPosition runs. InitPosition works out the gate's travel span from the road and gate widths,
 * applies the skin material and color tag, places the object and restarts any Ball on it.
 */
using DG.Tweening;
using UnityEngine;

public class AreaGimmick : BallLR
{
    public GameObject obj;
    public AreaSize areaSize;

    public Material red, blue, green, yellow, purple;

    /// <summary>
    /// Widths are in road units. gateWidth is the default for sizes other than Second and Third,
    /// and InitPosition overwrites it for those two.
    /// </summary>
    private float secondWidth = 1.75f;
    private float thirdWidth = 3.5f;
    private float gateWidth = 2.8f;
    private float roadWidth = 6.5f;

    public override void Start()
    {
    }

    public void InitPosition()
    {
        if (this.areaSize == AreaSize.Second)
        {
            this.gateWidth = this.secondWidth;
            this.obj.transform.localScale = new Vector3(75, 75, 1.4f);
        }
        else if (this.areaSize == AreaSize.Third)
        {
            this.gateWidth = this.thirdWidth;
            this.obj.transform.localScale = new Vector3(150, 150, 1.4f);
        }

        switch (this.color)
        {
            case BallColor.RED:
                this.obj.GetComponent<MeshRenderer>().materials[1].CopyPropertiesFromMaterial(SkinManager.Instance.curSkinInfo.area_mat1);
                this.obj.tag = "Red"; break;
            case BallColor.GREEN:
                this.obj.GetComponent<MeshRenderer>().materials[1].CopyPropertiesFromMaterial(SkinManager.Instance.curSkinInfo.area_mat2);
                this.obj.tag = "Green"; break;
            case BallColor.YELLOW:
                this.obj.GetComponent<MeshRenderer>().materials[1].CopyPropertiesFromMaterial(SkinManager.Instance.curSkinInfo.area_mat3);
                this.obj.tag = "Yellow"; break;
            case BallColor.PURPLE:
                this.obj.GetComponent<MeshRenderer>().materials[1].CopyPropertiesFromMaterial(SkinManager.Instance.curSkinInfo.area_mat4);
                this.obj.tag = "Purple"; break;
        }

        // The span is half the road width left over beside the gate, so a gate at widthPosition ±1
        // sits flush with the road edge. The defaults 6.5 and 2.8 give 1.85, and 1.85 plus the 1.4
        // half-gate equals the 3.25 half-road.
        this.MoveWidth = (roadWidth - gateWidth) * 0.5f;

        if (this.obj != null)
        {
            var pos = this.obj.transform.localPosition;
            pos.x = this.widthPosition * MoveWidth;

            this.obj.transform.localPosition = pos;
            this.obj.SetActive(true);

            var ballObj = this.obj.GetComponent<Ball>();

            if (ballObj != null)
                ballObj.Start();
        }
    }




    /// <summary>
    /// Sets the road width; call it before InitPosition.
    /// </summary>
    public void InitRoadWidth(float size)
    {
        // For example, a road width of 8 with the default gate of 2.8 gives a MoveWidth of 2.6.
        this.roadWidth = size;
    }

    public override void CopyObject(BallLR src)
    {
        // src must carry an AreaGimmick. base.CopyObject ends by calling Start, which is empty
        // here, so InitPosition is still needed after a copy.
        var temp = src.GetComponent<AreaGimmick>();

        this.areaSize = temp.areaSize;

        base.CopyObject(src);
    }
}
