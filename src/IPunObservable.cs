/*
 * Contract for components that read or write state through OnPhotonSerializeView.
 */
using UnityEngine;

public interface IPunObservable
{
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
