/*
 * Shows the positive particle object and, through a DOTween sequence, hides it three seconds
 * later.
 */
using DG.Tweening;
using UnityEngine;

public class UIEffect : MonoBehaviour
{
	public void ShowPositiveParticle()
	{
		MyDebug.Log("dev--UIEffect--ShowPositiveParticle");
		this.positive_particle.SetActive(true);
		DOTween.Sequence().AppendInterval(3f).AppendCallback(delegate
		{
			this.positive_particle.SetActive(false);
		});
	}

	public GameObject positive_particle;
}
