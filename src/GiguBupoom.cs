/*
 * Stores a list of overlapping food objects handed to SetInitialOverlaps, for derived classes to
 * read.
 */
using System.Collections.Generic;
using UnityEngine;

public class GiguBupoom : MonoBehaviour
{
	protected List<EumsikMulchae> initialOverlaps;

	public void SetInitialOverlaps(List<EumsikMulchae> _initialOverlaps)
	{
		this.initialOverlaps = _initialOverlaps;
	}
}
