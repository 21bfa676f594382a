/*
 * Drives a computer-controlled racer along a chain of spline maps, steering its ball sideways
 * toward guide objects. FixedUpdate is the loop. It takes guides one at a time from a queue copied
 * from the current map and compares the follower's spline percent with each guide's positioner
 * percent. It then calls MoveToTarget, which picks a lateral X from the guide's tag and the grade
 * and tweens the ball there. EndReached swaps in the next map, refills the queue and restarts the
 * follower, and seqMove is shared state that decides when FixedUpdate may start a new move.
 */
using System.Collections.Generic;
using UnityEngine;
using Dreamteck.Splines;
using DG.Tweening;
using TMPro;

using ScoreType = Player.ScoreType;
using URandom = UnityEngine.Random;

public class AI : Player
{
    /// <summary>
    /// Guides still to visit on the current map, in aiGuides order. NextTarget removes from the
    /// front, so index 0 is always the next one.
    /// </summary>
    private List<GameObject> targets = new List<GameObject>();
    private Map map = null;
    /// <summary>
    /// Guide being steered toward. Null means FixedUpdate must fetch the next one before moving.
    /// </summary>
    private GameObject curTarget;

    public TextMeshPro textRank = null;

    /// <summary>
    /// 공 모으기 확률
    /// </summary>
    public float collectBallRate = 1.0f;
    /// <summary>
    /// 댓쉬 모으기 확률
    /// </summary>
    public float collectDashRate = 0.9f;
    /// <summary>
    /// 돌아가는 공 모으는 확률
    /// </summary>
    public float collectMovingBallRate = 1.0f;
    /// <summary>
    /// 상급 1, 중급 2, 하급 3
    /// </summary>
    public int grade = 1;

    /// <summary>
    /// The running sideways move. MoveToTarget kills it before starting another, and only BallLR
    /// moves set it back to null when they finish. As a result, FixedUpdate re-aims at a passing
    /// ball after every finished move but leaves other guide types alone until they are passed.
    /// </summary>
    DG.Tweening.Sequence seqMove = null;

    public void Start()
    {
    }

    /// <summary>
    /// Serves as the setup entry point instead of Start, which is empty. It caches the follower,
    /// leaves it with zero follow speed and resets the life and state flags.
    /// </summary>
    public void Init()
    {
        dcUtil.Log("AI::Start");

        spline = GetComponent<SplineFollower>();
        spline.followSpeed = 0;

        IsLive = true;
        IsJumping = false;
        IsInvincible = false;
        UsedContinue = false;
    }

    /// <summary>
    /// Loads map 1 and its guide queue, then subscribes EndReached. Call it once: every call to
    /// OnEndReached adds another subscriber, so EndReached would run more than once per map end.
    /// </summary>
    public void SetFirstMap()
    {
        spline.computer = StageManager.Instance.GetNextMap(1);
        map = spline.computer.GetComponent<Map>();
        FillTargets();

        OnEndReached();
    }

    public void OnEndReached()
    {
        spline.onEndReached += EndReached;
    }
    /// <summary>
    /// 맵의 마지막 지점에 도달했을 때 실행
    /// </summary>
    public void EndReached()
    {
        dcUtil.Log("AI.spline.onEndReached");

		// Asks for the map after the current Level. A null result means there is no further map,
		// and the AI keeps its current map and queue.
		SplineComputer next = StageManager.Instance.GetNextMap(Level + 1);
        
        if (next == null) return;

        spline.computer = next;
        map = spline.computer.GetComponent<Map>();
        FillTargets();
		
        // Puts the follower at the start of the new map. The queue was refilled just before, so
        // guide percents refer to this spline.
        spline.Restart(0);

        LevelUp();

        // Once Track reaches the stage-list length, the AI stops moving and its ball slides to a
        // random X within plus or minus the road width over 0.5 s.
        if(Track >= RaceManager.Instance.GetStageListLength())
        {
            BreakMove();
            ball.transform.DOLocalMoveX(URandom.Range(-GameLogic.Instance.GetRoadWidth(), GameLogic.Instance.GetRoadWidth()), 0.5f);
        }
    }

    /// <summary>
    /// 맵 데이터(타임라인 오브젝트 리스트) 복사
    /// </summary>
    private void FillTargets()
    {
        if (map == null)
            return;

        // Clearing curTarget as well makes FixedUpdate call NextTarget on the new list instead of
        // tracking a guide from the old map.
        targets.Clear();
        curTarget = null;

        for (int i = 0; i < map.aiGuides.Count; i++)
        {
            targets.Add(map.aiGuides[i]);
        }
    }

    /// <summary>
    /// 현재 맵의 시작으로부터의 퍼센트를 가져옴
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private double GetTargetPercent(GameObject obj)
    {
        // -1 is the no-percent result. Because the follower percent is never below -1, FixedUpdate
        // treats such a guide as already passed.
        if (obj == null)
            return -1;
        
        SplinePositioner positioner = null;

        // 현재 게임 오브젝트에 SplinePositioner가 있는지 검사 후 없으면 부모 트랜스폼에도 있는지 검색
        positioner = obj.GetComponent<SplinePositioner>();
        // The positioner may sit on the guide itself or on its parent; the parent is checked only
        // when the guide has none.
        if (positioner == null)
            positioner = obj.transform.parent.GetComponent<SplinePositioner>();

        if (positioner == null)
            return -1;

        return positioner.clampedPercent; //Distance의 경우 플레이어보다 작으면 맵 마지막에 도달할 때 메모리 참조 에러가 남
    }

    /// <summary>
    /// 포인트 목록의 첫번째 요소를 가져옴
    /// </summary>
    public void NextTarget()
    {
        // An empty queue leaves curTarget null, so MoveToTarget does nothing until EndReached
        // refills the list.
        if (targets.Count == 0)
        {
            curTarget = null;
            return;
        }

        GameObject obj = targets[0];
        targets.RemoveAt(0);

        curTarget = obj;
    }

    /// <summary>
    /// 포인트 도착까지의 시간을 정해줌
    /// </summary>
    /// <param name="distanceFromTarget">도착지점까지의 유닛 단위의 거리</param>
    public void MoveToTarget(float distanceFromTarget)
    {
        if (curTarget == null)
            return;

        // 이전에 이동중이었던 것 정지
        if (seqMove != null)
            seqMove.Kill();

        // If the tag matches no case, these stay 0 and the sequence moves the ball to local X 0 at
        // once, with no delay.
        float newX = 0;
        float moveDelay = 0;
        float moveDuration = 0;

        bool clearSeq = false;

        // 경로가 종류별로 속도차이를 줌
        switch(curTarget.tag)
        {
            // 공 모음
            case "BallGroup":
                // Each grade draws a wait before moving and a move duration; grade 1 gets the
                // shortest band, and any grade other than 1 or 2 gets the slowest. Example: grade
                // 2 here waits 0.1 to 0.2 s, then moves over 0.3 to 0.4 s.
                if(grade == 1) //상급
                {
                    moveDelay = URandom.Range(0.1f, 0.2f);
                    moveDuration = URandom.Range(0.2f, 0.3f);
                }
                else if(grade == 2) // 중급
                {
                    moveDelay = URandom.Range(0.1f, 0.2f);
                    moveDuration = URandom.Range(0.3f, 0.4f);
                }
                else //하급
                {
                    moveDelay = URandom.Range(0.2f, 0.3f);
                    moveDuration = URandom.Range(0.4f, 0.5f);
                }
                newX = OnMoveToBallGroup();
                break;

            // 대쉬 모음
            case "DashGroup":
                if (grade == 1) //상급
                {
                    moveDelay = URandom.Range(0.2f, 0.3f);
                    moveDuration = URandom.Range(0.2f, 0.3f);
                }
                else if (grade == 2) // 중급
                {
                    moveDelay = URandom.Range(0.2f, 0.4f);
                    moveDuration = URandom.Range(0.3f, 0.4f);
                }
                else //하급
                {
                    moveDelay = URandom.Range(0.3f, 0.5f);
                    moveDuration = URandom.Range(0.3f, 0.5f);
                }
                newX = OnMoveToDashGroup();
                break;

            // 점프박스 모음
            case "JumpBoxGroup":
                if (grade == 1) //상급
                {
                    moveDelay = URandom.Range(0.2f, 0.3f);
                    moveDuration = URandom.Range(0.2f, 0.3f);
                }
                else if (grade == 2) // 중급
                {
                    moveDelay = URandom.Range(0.2f, 0.4f);
                    moveDuration = URandom.Range(0.3f, 0.4f);
                }
                else //하급
                {
                    moveDelay = URandom.Range(0.3f, 0.5f);
                    moveDuration = URandom.Range(0.4f, 0.5f);
                }
                // Picks one child uniformly and aims at its local X, with no preference between
                // children.
                int rndChildIndex = URandom.Range(0, curTarget.transform.childCount);
                newX = curTarget.transform.GetChild(rndChildIndex).localPosition.x;
                break;

            // 지나가는 공
            case "BallLR":
                // These timings are short and nearly fixed because the move is recomputed after
                // each finish while the ball is still ahead, which keeps the AI reacting to the
                // moving ball.
                if (grade == 1) //상급
                {
                    moveDelay = 0;
                    moveDuration = 0.1f;
                }
                else if (grade == 2) // 중급
                {
                    moveDelay = 0.1f;
                    moveDuration = URandom.Range(0.1f, 0.2f);
                }
                else //하급
                {
                    moveDelay = 0.2f;
                    moveDuration = URandom.Range(0.2f, 0.3f);
                }
                // Lets the completion callback null seqMove, which is what makes FixedUpdate call
                // MoveToTarget again while the same BallLR is still ahead.
                clearSeq = true;
                newX = OnMoveToBallLR(distanceFromTarget);
                break;
        }

        // Waits, slides the ball's local X to newX, then runs the callback. The callback reads the
        // clearSeq value captured from this call.
        seqMove = DOTween.Sequence()
            .AppendInterval(moveDelay)
            .Append(ball.transform.DOLocalMoveX(newX, moveDuration))
            .AppendCallback(() =>
                {
                    if (clearSeq)
                        seqMove = null;
                }
            );
    }

    /// <summary>
    /// 공 모음 타겟일때 타겟 설정
    /// </summary>
    /// <returns>타겟의 로컬 X 위치</returns>
    private float OnMoveToBallGroup()
    {
        // Each child of the target is a lane, and each lane's children are balls. A lane is added
        // once per active ball: to goodLanePosList for a ball with the sphere's tag, otherwise to
        // otherBallPosList. So a lane with two matching balls is twice as likely to be drawn, and
        // a mixed lane sits in both lists. A lane with no active ball counts as good.
        List<Transform> goodLanePosList = new List<Transform>();
        List<Transform> otherBallPosList = new List<Transform>();

        // 자식 0, 1, 2 foreach 0, 1, 2 순회
        for(int i = 0; i < curTarget.transform.childCount; i++)
        {
            Transform childTrans = curTarget.transform.GetChild(i);
            bool isEmptyLane = true;

            for (int j = 0; j < childTrans.childCount; j++)
            {
                
                Transform childChildTrans = childTrans.GetChild(j);
                if(childChildTrans.gameObject.activeSelf)
                {
                    if(childChildTrans.CompareTag(sphere.tag))
                    {
                        goodLanePosList.Add(childTrans);
                        isEmptyLane = false;
                    }
                    else
                    {
                        otherBallPosList.Add(childTrans);
                        isEmptyLane = false;
                    }
                }
            }
            
            if(isEmptyLane)
            {
                goodLanePosList.Add(childTrans);
            }
        }

        // With rate 0.9, about nine draws in ten aim at a good lane and the rest at a lane holding
        // another ball. An empty chosen list yields local X 0.
        if(URandom.Range(0f, 1f) <= collectBallRate) // 상급 1, 중급 0.9, 하급 0.7
        {
            if (goodLanePosList.Count == 0)
                return 0;
            return goodLanePosList[URandom.Range(0, goodLanePosList.Count)].localPosition.x;
        }
        else
        {
            if (otherBallPosList.Count == 0)
                return 0;
            return otherBallPosList[URandom.Range(0, otherBallPosList.Count)].localPosition.x;
        }
    }

    /// <summary>
    /// 대쉬 모음일 때 타겟 설정
    /// </summary>
    /// <returns>타겟의 로컬 X 위치</returns>
    private float OnMoveToDashGroup()
    {
        // Each child is a dash object; active ones go to the first list and inactive ones to the
        // second.
        List<Transform> activeDashObjectList = new List<Transform>();
        List<Transform> inactiveDashObjectList = new List<Transform>();

        //자식 0, 1, 2 foreach 0, 1, 2 순회
        for (int i = 0; i < curTarget.transform.childCount; i++)
        {
            Transform childTrans = curTarget.transform.GetChild(i);

            if (childTrans.gameObject.activeSelf)
            {
                activeDashObjectList.Add(childTrans);
            }
            else
            {
                inactiveDashObjectList.Add(childTrans);
            }
        }

        // A roll at or below collectDashRate aims at a random active dash, otherwise at an
        // inactive one. When the chosen list is empty, the ball's current X is returned, so the
        // ball stays in place.
        if (URandom.Range(0f, 1f) <= collectDashRate) // 상급 0.95, 중급 0.8, 하급 0.6
        {
            if (activeDashObjectList.Count == 0)
                return ball.transform.localPosition.x;
            return activeDashObjectList[URandom.Range(0, activeDashObjectList.Count)].localPosition.x;
        }
        else
        {
            if (inactiveDashObjectList.Count == 0)
                return ball.transform.localPosition.x;
            return inactiveDashObjectList[URandom.Range(0, inactiveDashObjectList.Count)].localPosition.x;
        }
    }

    private float OnMoveToBallLR(float distance)
    {
        // Reads the BallLR on the target's ball object; its ball position and dir describe the
        // moving ball this method aims against.
        BallLR ballLRProperties = curTarget.GetComponent<BallLR>().ball.GetComponent<BallLR>();
        float ballX = ballLRProperties.ball.transform.localPosition.x;
        float roadWidth = GameLogic.Instance.GetRoadWidth();
        float playerX = ball.transform.localPosition.x;

        // 거리가 가까워지면 진행 방향의 반대로 설정하여 충돌이 일어날 가능성이 높게 만듦
        if (ballX >= 0 && ballX <= roadWidth)
        {
            // If the player already sits in the outer tenth of the road on the side the ball is
            // moving toward (left for dir LEFT, right otherwise), it keeps its current X.
            if (ballLRProperties.dir == BallLR.BallDirection.LEFT)
            {
                if (playerX <= -roadWidth * 0.9f && playerX >= -roadWidth)
                {
                    return playerX;
                }
            }
            else
            {
                if (playerX >= roadWidth * 0.9f && playerX <= roadWidth)
                {
                    return playerX;
                }
            }
        }
        else
        {
            if (ballLRProperties.dir == BallLR.BallDirection.RIGHT)
            {
                if (playerX >= roadWidth * 0.9f && playerX <= roadWidth)
                {
                    return playerX;
                }
            }
            else
            {
                if (playerX <= -roadWidth * 0.9f && playerX >= -roadWidth)
                {
                    return playerX;
                }
            }
        }

        // Beyond 30 units, the edge band depends on the ball's half and its dir. A right-half ball
        // moving LEFT sends the AI to the left band, but a left-half ball moving LEFT sends it to
        // the right band. Example: roadWidth 4, ballX 2 and dir LEFT give an X between -3.6 and
        // -4.
        if (distance > 30.0f)
        {
            if (ballX >= 0 && ballX <= roadWidth)
            {
                if (ballLRProperties.dir == BallLR.BallDirection.LEFT)
                {
                    return URandom.Range(-roadWidth * 0.9f, -roadWidth);
                }
                return URandom.Range(roadWidth * 0.9f, roadWidth);
            }
            if (ballLRProperties.dir == BallLR.BallDirection.LEFT)
            {
                return URandom.Range(roadWidth * 0.9f, roadWidth);
            }
            return URandom.Range(-roadWidth * 0.9f, -roadWidth);
        }
        else if (ballX >= (roadWidth * 0.75f) && ballX <= roadWidth)
        {
            return URandom.Range(-roadWidth * 0.9f, -roadWidth);
        }
        else if ((ballX <= (-roadWidth * 0.75f) && ballX >= -roadWidth))
        {
            return URandom.Range(roadWidth * 0.9f, roadWidth);
        }
        else if (ballX <= (-roadWidth * 0.25f) && ballX >= (-roadWidth * 0.75f))
        {
            if (ballLRProperties.dir == BallLR.BallDirection.LEFT)
            {
                return URandom.Range(roadWidth * 0.9f, roadWidth);
            }
            return -URandom.Range(roadWidth * 0.9f, roadWidth);
        }
        else if (ballX >= (roadWidth * 0.25f) && ballX <= (roadWidth * 0.75f))
        {
            return URandom.Range(-roadWidth * 0.9f, -roadWidth);
        }
        else
        {
            if (ballLRProperties.dir == BallLR.BallDirection.LEFT)
            {
                return URandom.Range(roadWidth * 0.9f, roadWidth);
            }
            return URandom.Range(-roadWidth * 0.9f, -roadWidth);
        }
    }

	/// <summary>
	/// Fixed frequency(0.02s) update
	/// </summary>
	private void FixedUpdate()
    {
        // Nothing runs while the game is not playing, while the ball is hidden (as after Dead) or
        // while the AI is not alive.
        if (GameController.Instance.IsPlaying() == false)
            return;

        if (!ball.activeSelf)
            return;

        if (!IsLive)
            return;

        if (IsInvincible)
        {
            invincibleDuration -= Time.deltaTime;
        }
        if (useRollBall)
        {
            sphere.transform.Rotate(Vector3.left, -rollSpeed);
        }

        // With no guide, the next one is taken and moved to with an assumed distance of 20, which
        // puts a passing-ball move in its near branch.
        if (curTarget == null)
        {
            NextTarget();

            MoveToTarget(20.0f);
        }
        else
        {
            double targetPercent = GetTargetPercent(curTarget);
            // Reaching the guide's percent means the guide is behind the AI. The next guide is
            // dequeued and the spline length up to it is passed on; for example, a length of 45
            // gives a BallLR target its far choice.
            if (spline.result.percent >= targetPercent)
            {
                // 지나가는 공 or 점프박스 지나간 뒤 다음 타겟으로
                NextTarget();

                targetPercent = GetTargetPercent(curTarget);
                float distanceToTarget = (float)spline.computer.CalculateLength(spline.result.percent, targetPercent);

                MoveToTarget(distanceToTarget);
            }
            else
            {
                float distanceToTarget = (float)spline.computer.CalculateLength(spline.result.percent, targetPercent);

                // Before the guide, a new move starts only when no sequence is tracked, which
                // happens after a BallLR move finishes.
                if (seqMove == null)
                    MoveToTarget(distanceToTarget);
            }
        }

        DashCoolTime += Time.deltaTime;
    }

    /// <summary>
    /// AI 사망 처리. Player.Dead를 무시한다.
    /// </summary>
    /// <param name="bShowPlayerSplash"></param>
    public override void Dead(bool bShowPlayerSplash)
    {
        // Replaces the Player death without calling it. It stops the follower and clears IsLive,
        // which halts FixedUpdate. It then hides the tail, shows the splash whatever
        // bShowPlayerSplash says, grows the ball to 2.5 over 0.1 s and hides it.
        dcUtil.Log("AI.Dead");
        spline.followSpeed = 0;
        IsLive = false;
        tail.SetActive(false);

        ShowPlayerSplash();

        DOTween
            .Sequence()
            .Append(
                ball.transform.DOScale(2.5f, 0.1f)
            )
            .AppendCallback(
                () =>
                {
                    ball.SetActive(false);
                }
            );
    }
    
    /// <summary>
    /// 현재 트랙+지도의 처음으로부터의 퍼센테이지로 AI의 트랙 길이를 평가한다.
    /// </summary>
    /// <returns></returns>
    public override float GetCurrentRaceProgress()
    {
        // Each finished map adds one to Track, so values compare across maps. Track 2 at 40% of
        // its map gives 2.4, which is ahead of Track 1 at 90% (1.9).
        return Track + (float)spline.result.percent;
    }

    public override void SetRank(int rank)
    {
        Rank = rank;
        // The rank text uses the race table's suffix rule; for example, rank 2 shows 2nd.
        textRank.text = RaceManager.Instance.curInfo.MakeRankString(rank);
    }
}
