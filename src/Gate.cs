/*
 * Drives a gate that slides across the road. Init cancels running tweens, places the gate from
 * widthPosition and sizes the two side cubes so they fill the road up to the gate's opening, then
 * SetMove starts a DOTween loop. Each SetMove pass picks the opposite edge and tweens the gate and
 * cubes there in step. It waits the same duration and calls itself again while the gate is active.
 * InitRoadWidth must run before Init, since every offset derives from the road width.
 */
using DG.Tweening;
using UnityEngine;

public class Gate : BallLR {
    public GameObject gate;
    public GameObject cubeL;
    public GameObject cubeR;

    /// <summary>
    /// These two set the opening: barrierW = 2.8 * 0.5 - 0.2 = 1.2, so the cubes stop 1.2 on either
    /// side of the gate centre, leaving a 2.4 gap.
    /// </summary>
    private readonly float gateWidth = 2.8f;
    private readonly float gateSideSpace = 0.2f;

    /// <summary>
    /// The default 6.5 gives MoveWidth = (6.5 - 2.8) * 0.5 = 1.85, the farthest the gate centre
    /// travels from the road centre.
    /// </summary>
    private float roadWidth = 6.5f;

    /// <summary>
    /// Left empty, so a gate does nothing on Unity's Start; Map.Init calls InitRoadWidth,
    /// CopyObject and Init in that order instead.
    /// </summary>
    public override void Start() {
    }

    public void Init() {
        if (gate == null) return;

        // The loop and any tweens still on the three transforms are killed before repositioning,
        // otherwise an old tween would keep pulling them away from the new start.
        if (seq != null) {
            seq.Kill();
            seq = null;
        }
        gate.transform.DOKill();
        cubeL.transform.DOKill();
        cubeR.transform.DOKill();

        InitPosition();
        SetMove();

        if (avoidArea != null) {
            var child = avoidArea.transform.GetChild(0);
            if (child != null) {
                var childArea = child.GetComponent<AvoidArea>();
                childArea.Init();
            }
        }
    }

    public void InitPosition() {
        MoveWidth = (roadWidth - gateWidth) * 0.5f;

        // 게이트 위치 총 길이의 반 만큼 이동 ( ex: 길이가 8이면 출발점이 -4, 도착점 4 )            
        if (gate != null) {
            var pos = gate.transform.localPosition;
            // widthPosition multiplies MoveWidth: on the default road, 1 puts the gate at x = 1.85
            // and 0 puts it at the centre.
            pos.x = widthPosition * MoveWidth;
            gate.transform.localPosition = pos;
        }

        // 왼쪽
        if (cubeL != null) {
            // 밖에 보이는 면적이 몇이냐            
            var half = roadWidth * 0.5f;
            var width = half - MoveWidth - 1;
            var centerX = half;

            var barrierW = gateWidth * 0.5f - gateSideSpace;

            // The left cube spans from the road's left edge (-half) to barrierW left of the gate;
            // its x scale is that length and it is centred in the span. With the gate at 0: width
            // = 3.25 + 0 - 1.2 = 2.05, centre = -(3.25 - 1.025) = -2.225.
            width = half + gate.transform.localPosition.x - (barrierW);
            centerX = -(half - width * 0.5f);

            var posL = cubeL.transform.localPosition;
            posL.x = centerX;
            cubeL.transform.localScale = new Vector3(width, cubeL.transform.localScale.y, cubeL.transform.localScale.z);
            cubeL.transform.localPosition = posL;
        }

        // 오른쪽
        if (cubeR != null) {
            // 밖에 보이는 면적이 몇이냐            
            var half = roadWidth * 0.5f;
            var width = half - MoveWidth - 1;
            var centerX = half;

            var barrierW = gateWidth * 0.5f - gateSideSpace;

            // Mirror of the left cube, from barrierW right of the gate to +half. At gate x = 1.85
            // this width is 3.25 - 1.85 - 1.2 = 0.2, while the left one grows to 3.9.
            width = half - gate.transform.localPosition.x - (barrierW);
            centerX = half - width * 0.5f;

            var posR = cubeR.transform.localPosition;
            posR.x = centerX;

            cubeR.transform.localScale = new Vector3(width, cubeR.transform.localScale.y, cubeR.transform.localScale.z);
            cubeR.transform.localPosition = posR;
        }
    }

    /// <summary>
    /// Must come before Init or InitPosition, because InitPosition recomputes MoveWidth from this
    /// value and SetMove then reads it.
    /// </summary>
    public void InitRoadWidth(float size) {
        roadWidth = size;
    }

    public override void SetMove() {
        if (!GameController.bInited) return;

        if (moveDuration == 0) return;

        // Sides alternate: when dir is LEFT the target is -MoveWidth and dir flips to RIGHT for
        // the next pass; otherwise the target is +MoveWidth and dir becomes LEFT.
        destination = MoveWidth;
        if (dir == BallDirection.LEFT) {
            destination = -destination;
            dir = BallDirection.RIGHT;
        } else {
            dir = BallDirection.LEFT;
        }

        // moveDuration is the time to cover a distance of MoveWidth. From the centre to an edge
        // this gives moveDuration; a full edge-to-edge pass (3.7 on the default road) takes twice
        // as long.
        duration = Mathf.Abs(destination - gate.transform.localPosition.x) / MoveWidth * moveDuration;

        // 왼쪽
        // 밖에 보이는 면적이 몇이냐
        var half = roadWidth * 0.5f;
        var width = half - MoveWidth - 1;
        var centerX = half;

        var barrierW = gateWidth * 0.5f - gateSideSpace;

        // Same cube formulas as InitPosition, applied to the target position, so the cubes finish
        // where InitPosition would place them around a gate standing there.
        width = half + destination - (barrierW);
        centerX = -(half - width * 0.5f);

        var scaleL = width;
        var destL = centerX;

        // 오른쪽
        // 밖에 보이는 면적이 몇이냐
        half = roadWidth * 0.5f;
        width = half - MoveWidth - 1;
        centerX = half;

        barrierW = gateWidth * 0.5f - gateSideSpace;

        width = half - destination - (barrierW);
        centerX = half - width * 0.5f;

        var scaleR = width;
        var destR = centerX;

        if (seq != null) {
            seq.Kill();
            seq = null;
        }
        gate.transform.DOKill();
        cubeL.transform.DOKill();
        cubeR.transform.DOKill();

        // The first callback starts five linear tweens of equal duration, so the gate and cubes
        // stay aligned. The interval waits them out, and the last callback starts the next pass,
        // which stops once the gate is deactivated.
        seq = DOTween.Sequence()
            .AppendCallback(() => {
                gate.transform.DOLocalMoveX(destination, duration, false).SetEase(Ease.Linear);
                cubeL.transform.DOScaleX(scaleL, duration).SetEase(Ease.Linear);
                cubeL.transform.DOLocalMoveX(destL, duration, false).SetEase(Ease.Linear);

                cubeR.transform.DOScaleX(scaleR, duration).SetEase(Ease.Linear);
                cubeR.transform.DOLocalMoveX(destR, duration, false).SetEase(Ease.Linear);
            })
            .AppendInterval(duration)
            .AppendCallback(() => {
                if (gate.activeSelf)
                    SetMove();
            });
    }

    /// <summary>
    /// Copies the three renderers' materials from the Gate on src before the base copy runs.
    /// </summary>
    public override void CopyObject(BallLR src) {
        var gateWay = src.GetComponent<Gate>();
        gate.GetComponent<MeshRenderer>().material = gateWay.gate.GetComponent<MeshRenderer>().material;
        cubeL.GetComponent<MeshRenderer>().material = gateWay.cubeL.GetComponent<MeshRenderer>().material;
        cubeR.GetComponent<MeshRenderer>().material = gateWay.cubeR.GetComponent<MeshRenderer>().material;
        base.CopyObject(src);
    }
}
