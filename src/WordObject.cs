/*
 * Builds a letter's 3D model as a child from WordManager's model for character. It then gives the
 * model a material from the current skin and sets this object's tag from colorType. Init runs on
 * Start and again whenever CopyObject copies another WordObject's character and colour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WordObject : MonoBehaviour
{
    public string character;
    public ColorType colorType;
    
    private GameObject wordObj;

    // Use this for initialization
    void Start()
    {
        Init();
    }

    public void Init()
    {
        // Without a WordManager nothing is built and an attached Ball's Start isn't re-run.
        if (WordManager.Instance == null)
        {
            return;
        }

        // The previous model is destroyed so repeated Init calls leave only one model child.
        if (wordObj != null)
        {
            Destroy(wordObj);
        }
        
        GameObject prefabWordModel = WordManager.Instance.GetWordModel(character);
        GameObject wordModel = Instantiate(prefabWordModel, transform);
        if (wordModel != null)
        {
            wordObj = wordModel;
            
            MeshRenderer meshRenderer = wordModel.GetComponent<MeshRenderer>();
            if (meshRenderer != null)
            {
                // Other colour values leave both the material and the tag unchanged.
                switch (colorType)
                {
                    case ColorType.RED:
                        meshRenderer.material = SkinManager.Instance.curSkinInfo.fxSplashMat1;
                        gameObject.tag = "Red";
                        break;
                    case ColorType.GREEN:
                        meshRenderer.material = SkinManager.Instance.curSkinInfo.fxSplashMat2;
                        gameObject.tag = "Green";
                        break;
                    case ColorType.YELLOW:
                        meshRenderer.material = SkinManager.Instance.curSkinInfo.fxSplashMat3;
                        gameObject.tag = "Yellow";
                        break;
                }
            }
        }

        // An attached Ball's Start runs again on each Init, after the tag has been set.
        Ball ball = GetComponent<Ball>();
        if (ball != null)
        {
            ball.Start();
        }
    }

    public void CopyObject(WordObject src)
    {
        colorType = src.colorType;
        character = src.character;
        Init();
    }
}
