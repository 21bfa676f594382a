/*
 * Base class for a colored ball that shuttles sideways between -MoveWidth and +MoveWidth. Start
 * replaces any existing ball with the prefab for its color, offsets it by widthPosition times
 * MoveWidth and starts a self-repeating tween through SetMove. In endless mode it also links a
 * pooled AvoidArea to the ball. CopyObject copies the settings and reruns Start, while
 * AdjustParentMapWidth and SetWidth change MoveWidth, which subclasses also set.
 */
using DG.Tweening;
using UnityEngine;

public class BallLR : MonoBehaviour
{

    public enum BallDirection { LEFT, RIGHT }
    public enum BallColor { RED, GREEN, YELLOW, PURPLE }

    public BallDirection dir = BallDirection.RIGHT;
    public BallColor color;

    

    public GameObject ballRed, ballGreen, ballYellow, ballPurple;

    /// <summary>
    /// MoveWidth is the half-span of travel: the ball turns at ±MoveWidth, and widthPosition is a
    /// multiple of it that sets the starting offset.
    /// </summary>
    protected float MoveWidth = 1.8f;

    public float widthPosition;

    [HideInInspector]
    public GameObject ball;

    public float moveDuration = 0.5f;
    protected float duration;
    protected float destination;

    protected Sequence seq;

    public GameObject avoidArea;

    // Use this for initialization
    public virtual void Start()
    {
        if (this.ball != null)
        {
            // Start runs again from CopyObject, so the old ball is destroyed first, leaving one
            // child ball.
            Destroy(this.ball);
        }

        switch (this.color)
        {
            case BallColor.RED:
                this.ball = Instantiate(this.ballRed, this.transform);
                break;
            case BallColor.GREEN:
                this.ball = Instantiate(this.ballGreen, this.transform);
                break;
            case BallColor.YELLOW:
                this.ball = Instantiate(this.ballYellow, this.transform);
                break;
            case BallColor.PURPLE:
                this.ball = Instantiate(this.ballPurple, this.transform);
                break;
        }

        this.ball.transform.Translate(this.widthPosition * this.MoveWidth, 0, 0);

        SetMove();

        // 모드가 엔들리스면?
        if(GameLogic.gameMode == GameMode.ENDLESS){
            if (this.avoidArea != null)
            {
                // Any area already held goes back to the pool before one is taken, so repeated
                // calls to Start do not pile up areas. The taken area is reset under this
                // transform and linked to the ball both ways.
                ObjectManager.Instance.PushObject("AvoidArea", this.avoidArea);
                this.avoidArea = null;
            }

            if (this.avoidArea == null)
            {
                var temp = ObjectManager.Instance.GetObject("AvoidArea");
                if (temp != null)
                {
                    temp.transform.SetParent(this.transform);
                    temp.transform.localPosition = Vector3.zero;
                    temp.transform.localRotation = Quaternion.identity;
                    temp.SetActive(true);

                    this.avoidArea = temp;

                    var child = this.avoidArea.transform.GetChild(0);
                    if (child != null)
                    {
                        child.GetComponent<AvoidArea>().Init();
                        child.GetComponent<AvoidArea>().AddBall(this.ball);
                        this.ball.GetComponent<Ball>().avoidArea = child.GetComponent<AvoidArea>();
                    }
                }
            }
        }
        
    }

    public virtual void SetMove()
    {
        if (this.moveDuration == 0)
            return;

        // dir names the leg to run now and is flipped for the next call. From the default RIGHT,
        // the first leg ends at +MoveWidth and the next at -MoveWidth.
        this.destination = this.MoveWidth;

        if (this.dir == BallDirection.LEFT)
        {
            this.destination = -this.destination;
            this.dir = BallDirection.RIGHT;
        }
        else this.dir = BallDirection.LEFT;

        // Time scales with distance, so speed stays constant. With MoveWidth 1.8 and moveDuration
        // 0.5, moving from 0 to 1.8 takes 0.5 s and from -1.8 to 1.8 takes 1.0 s.
        this.duration = Mathf.Abs(this.destination - this.ball.transform.localPosition.x) / this.MoveWidth * this.moveDuration;

        StopMove();

        seq = DOTween.Sequence();

        seq.Append(this.ball.transform.DOLocalMoveX(destination, duration).SetEase(Ease.Unset)).AppendCallback(delegate
        {
            // The chain goes on only while the ball is active. Because StopMove ran first, a
            // single sequence drives the ball.
            if (ball.activeSelf)
            {
                SetMove();
            }
        });
    }

    public void StopMove()
    {
        if (this.seq != null)
        {
            DOTween.Kill(this.seq);
            this.seq = null;
        }
    }

    public virtual void CopyObject(BallLR src)
    {
        this.color = src.color;
        this.dir = src.dir;
        this.widthPosition = src.widthPosition;
        this.moveDuration = src.moveDuration;

        Start();
    }


    public void AdjustParentMapWidth()
    {
        if (!GameController.bInited)
            return;

        Transform temp = this.transform.parent;

        // Checks each parent up to, but not including, the root. The first Map found sets
        // MoveWidth; if none is found, GameLogic's road width is used. A running tween keeps its
        // old destination until the next SetMove.
        while (temp != this.transform.root && temp != null)
        {
            Map newMap = temp.GetComponent<Map>();
            if (newMap != null)
            {
                this.MoveWidth = newMap.GetRoadWidth();
                return;
            }
            temp = temp.parent;
        }

        if (GameLogic.Instance != null)
        {
            this.MoveWidth = GameLogic.Instance.GetRoadWidth();
        }
    }

    public void SetWidth(float width)
    {
        this.MoveWidth = width;
    }
}
