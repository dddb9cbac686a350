/*
 * Parses text control points, and animates the board's arrival. When the grid-ready message comes
 * in, the resting tile and symbol positions are copied, the live arrays are parked far to the
 * side, and a countdown of delay plus arrival time starts. After the delay, Update moves each
 * vertex from its resting position by a shrinking cubic offset and asks both boards to rebuild
 * their meshes. At zero it enables input.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrivalCurve
{
    List<Vector3> controlPoints = new List<Vector3>(50);


    /// <summary>
    /// Reads points written as p followed by three comma-separated integers, so "p1,2,3p4,5,6" adds
    /// (1,2,3) and (4,5,6) and returns true. A chunk that fails to parse is logged and skipped, and
    /// the result is true only when the last chunk parses.
    /// </summary>
    public bool LoadFromString(string p_s)
    {
        bool done = false;

        if (p_s != null)
        {
            char delim1 = 'p';
            char delim2 = ',';

            int index1st2nd = p_s.IndexOf(delim1);

            do
            {
                int middle2nd = p_s.IndexOf(delim2, index1st2nd + 1);
                int last2nd = p_s.IndexOf(delim2, middle2nd + 1);
                // This is the start of the next point, or -1 when this is the last one.
                int index2nd3rd = p_s.IndexOf(delim1, last2nd + 1);

                string tmpStr1;
                string tmpStr2;
                string tmpStr3;

                tmpStr1 = p_s.Substring(index1st2nd + 1, middle2nd - (index1st2nd + 1));
                tmpStr2 = p_s.Substring(middle2nd + 1, last2nd - (middle2nd + 1));

                if (index2nd3rd < 0)
                {
                    // Get last two to the end.
                    tmpStr3 = p_s.Substring(last2nd + 1);
                }
                else
                {
                    tmpStr3 = p_s.Substring(last2nd + 1, index2nd3rd - (last2nd + 1));
                }

                int x = 0;
                int y = 0;
                int z = 0;

                if (int.TryParse(tmpStr1, out x) && int.TryParse(tmpStr2, out y) && int.TryParse(tmpStr3, out z))
                {
                    controlPoints.Add(new Vector3(x, y, z));

                    if (index2nd3rd < 0)
                    {
                        done = true;
                    }
                }
                else
                {
                    Debug.Log("Parse error" + p_s.Substring(index1st2nd));
                }

                index1st2nd = index2nd3rd; // We continue passing through the inner index
            } while (index1st2nd != -1);
        }

        return done;
    }
}

public class ArrivalCurveBehaviour : MonoBehaviour, IMessageObserver
{ 
	public GameObject tilesObject;
	public GameObject symbolsObject;

	TilesBehaviour _tilesBehaviour;
	SymbolsBehaviour _symbolsBehaviour;

	Vector3[] tilesInitialPositions;
	Vector3[] tilesWorkingPositions;
	Vector3[] symbolsInitialPositions;
	Vector3[] symbolsWorkingPositions;

	public float heightOffset = 1000;
	public float timeToMakeArrival = 2;
	public float delayBeforeStartArrival = 1;
	
	/// <summary>
	/// Seconds left of delay plus arrival, where a negative value means idle.
	/// </summary>
	float mArrivalTime = -1;
	
	// Observer behaviour
	void IMessageObserver.OnMessage(IMessage p_msg) 
	{   
		System.Type msgType = p_msg.GetType();
		
		if (msgType == typeof(MessageMahjongGridReadyToBePlayed)) 
		{           
            InitializeArrivalCurve();
		}       
	}
	
	// Use this for initialization
	void Awake () 
	{	
		// Subscribes so that the grid-ready message starts the arrival.
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGridReadyToBePlayed));

		if( tilesObject != null )
		{
			_tilesBehaviour = tilesObject.GetComponent<TilesBehaviour>();
		}

		if( symbolsObject != null )
		{
			_symbolsBehaviour = symbolsObject.GetComponent<SymbolsBehaviour>();
		}
    }

    // Use this for initialization
    void Start () 
	{
	}

    
    // Update is called once per frame
    void Update () 
	{
		if( mArrivalTime >= 0 )
		{
			mArrivalTime -= Time.deltaTime;

			bool recomputePositions = false;
			float t = 0;

			// At the end t is 0, so every vertex returns exactly to its resting position before
			// input is enabled.
			if( mArrivalTime < 0 )
			{
				mArrivalTime = -1;
				t = 0;
				recomputePositions = true;
				MessageDispatcher.Instance.postMessage(MessageEnableInputs.Create());
			}
			else if( mArrivalTime < timeToMakeArrival )
			{
				// This equals mArrivalTime / timeToMakeArrival and falls from 1 to 0. With 2
				// seconds total and 1 left, t is 0.5 and angle3 is 0.125.
				t = 1 - (timeToMakeArrival - mArrivalTime) / Mathf.Max(0.0001f, timeToMakeArrival);
				recomputePositions = true;
			}

			if( recomputePositions )
			{
				float angle3 = t * t * t;

				// Tiles come in blocks of 12 vertices, and each block's offset comes from its
				// first vertex so the tile moves as one. Higher x, y or z starts it farther out:
				// (2,1,1) gives xtile 10 and ytile 15, so at angle3 0.125 it sits 126.25 right and
				// 126.875 up.
				for (int ti = 0, tisz = tilesWorkingPositions.Length / 12; ti < tisz; ++ti )
				{
					int th = ti * 12;

					float xtile = tilesInitialPositions[th].x * 5;
					float ytile = tilesInitialPositions[th].y * 5 + tilesInitialPositions[th].z * 10;

					for( int tj = 0, tjsz = 12; tj < tjsz; ++tj )
					{
						Vector3 ini = tilesInitialPositions[th + tj];
						tilesWorkingPositions[th + tj] = new Vector3(
							ini.x + angle3 * (heightOffset + xtile), 
							ini.y + angle3 * (heightOffset + ytile), 
							ini.z );
					}
				}

				// Symbols use the same offset in blocks of 4 vertices.
				for (int si = 0, sisz = symbolsWorkingPositions.Length / 4; si < sisz; ++si )
				{
					int sh = si * 4;
					
					float xtile = symbolsInitialPositions[sh].x * 5;
					float ytile = symbolsInitialPositions[sh].y * 5 + symbolsInitialPositions[sh].z * 10;
					
					for( int sj = 0, sjsz = 4; sj < sjsz; ++sj )
					{
						Vector3 ini = symbolsInitialPositions[sh + sj];
						symbolsWorkingPositions[sh + sj] = new Vector3(
							ini.x + angle3 * (heightOffset + xtile), 
							ini.y + angle3 * (heightOffset + ytile), 
							ini.z );
					}
				}
			}

			_tilesBehaviour.ForceStaticBoardToUpdateMesh();
            _symbolsBehaviour.ForceStaticBoardToUpdateMesh();
        }
	}

    void InitializeArrivalCurve()
    {
        tilesWorkingPositions = _tilesBehaviour.GetStaticBoardPositionsData();
        symbolsWorkingPositions = _symbolsBehaviour.GetStaticBoardPositionsData();

        tilesInitialPositions = null;
        symbolsInitialPositions = null;

        if (tilesWorkingPositions != null)
        {
            // The copy keeps the resting positions before the loops below overwrite the arrays.
            tilesInitialPositions = (Vector3[])tilesWorkingPositions.Clone();
        }

        if (symbolsWorkingPositions != null)
        {
            symbolsInitialPositions = (Vector3[])symbolsWorkingPositions.Clone();
        }

        if (tilesWorkingPositions == null || symbolsWorkingPositions == null)
        {
            // No board to move: the tiles are played where they lie.
            mArrivalTime = -1;
            MessageDispatcher.Instance.postMessage(MessageEnableInputs.Create());
            return;
        }

        mArrivalTime = timeToMakeArrival + delayBeforeStartArrival;

        for (int ti = 0, tisz = tilesWorkingPositions.Length; ti < tisz; ++ti)
        {
            // Parks every vertex far to the side so the board stays hidden during the delay, since
            // Update leaves the arrays untouched until the countdown falls below
            // timeToMakeArrival.
            tilesWorkingPositions[ti] = new Vector3(10000.0f, 0, 0);
        }

        for (int si = 0, sisz = symbolsWorkingPositions.Length; si < sisz; ++si)
        {
            symbolsWorkingPositions[si] = new Vector3(10000.0f, 0, 0);
        }
    }
}
