/*
 * Serialized per-skin asset set with no behaviour. It holds numbered sets of materials, ball, jump
 * box and combo prefabs, along with glow, particle and splash materials, background colors,
 * minimap sprites, and area and city materials. SkinManager keeps these as prefabs in skinList and
 * instantiates the selected one under itself as curSkinInfo.
 */
using UnityEngine;

public class SkinInfo : MonoBehaviour
{
    /// <summary>
    /// SkinManager.FindSkinInfo matches on this number in the NEW_SHOP cohort, while other lookups
    /// use array position, so this number and the element's index plus one need not agree.
    /// </summary>
    public int skinNumber;
    public string skinName;
    public SkinMissionType skinMission;
    public int skinMissionValue;
    public SkinColorType colorType;

    public bool isTestSkin;

    public Sprite icon;

    public Sprite iconNew;
    public Sprite iconNewD;

    public Material mat1;
    public Material mat2;
    public Material mat3;
    public Material mat4;

    public GameObject ball1;
    public GameObject ball2;
    public GameObject ball3;
    public GameObject ball4;

    public GameObject jumpbox1;
    public GameObject jumpbox2;
    public GameObject jumpbox3;
    public GameObject jumpbox4;


    public GameObject combo1;
    public GameObject combo2;
    public GameObject combo3;
    public GameObject combo4;

    public GameObject comboLR;
    public GameObject ballLR;

    public GameObject playerBall;
    public GameObject playerBall_Green;
    public GameObject playerBall_Yellow;
    public GameObject playerBall_Purple;

    public bool useRollSphere = true;

    public Material fxGlowMaterial1;
    public Material fxGlowMaterial2;
    public Material fxGlowMaterial3;
    public Material fxGlowMaterial4;

    public Material fxGlowParticleMaterial1;
    public Material fxGlowParticleMaterial2;
    public Material fxGlowParticleMaterial3;
    public Material fxGlowParticleMaterial4;

    public Material fxSplashMat1;
    public Material fxSplashMat2;
    public Material fxSplashMat3;
    public Material fxSplashMat4;

    public Color bgColor1;
    public Color bgColor2;
    public Color bgColor3;
    public Color bgColor4;

    public SkinType skinType;

    public bool isHiddenSkin = false;
    public Sprite minimapRed;
    public Sprite minimapGreen;
    public Sprite minimapYellow;
    public Sprite minimapPurple;

    public Material area_mat1;
    public Material area_mat2;
    public Material area_mat3;
    public Material area_mat4;

    public Material city_mat1;
    public Material city_mat2;
    public Material city_mat3;
    public Material city_mat4;
}
