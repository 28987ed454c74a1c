/*
 * Manages a row of loot pieces at a fixed local Y. TryCreatingNewLoot adds pieces, and creation
 * stops once five are queued. Each LateUpdate counts down every queued piece's decay timer. Living
 * pieces ease toward slots laid out leftward from x = 200 and are marked unplaceable. Each expired
 * piece plays a smoke effect, is handed back to InventoryScript and triggers junk-to-gold
 * conversion; under the Item_Death dungeon effect it also lowers the hero's max health. Instance
 * is set in Awake, and dungeon data is fetched lazily wherever it is needed.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzlePieceManager : MonoBehaviour {

	public static PuzzlePieceManager Instance;
	
	public LootObject m_PuzzleInMotion;
	public List<LootObject> m_PuzzleInQueue = new List<LootObject>();
	
	public LootObject m_Template;
	
	public float m_puzzleYLocation = 1301;
	
	private DungeonData m_currentDungeonData;
	
	private float m_Timer;
	
	
	void Awake()
	{
		Instance = this;
	}
	// Use this for initialization
	void Start () {
		if(m_currentDungeonData == null)
			m_currentDungeonData = DataGlobals.Instance.GetCurrentDungeonData();
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		if(m_currentDungeonData == null)
			m_currentDungeonData = DataGlobals.Instance.GetCurrentDungeonData();
		
		if(m_Timer > 4)
		{
			m_Timer = 0;
		}
		
		m_Timer +=Time.deltaTime;
		float newXDistance = 200;
		float tmpUnit = InventoryScript.Instance.m_CellSize;
		
		// Expired pieces are collected here and handled after the loop, so the queue is not
		// changed while it is being walked.
		List<LootObject> tmpRemove = new List<LootObject>();
		
		for(int i = 0; i < m_PuzzleInQueue.Count; i++)
		{
			m_PuzzleInQueue[i].m_DecayTimer -= Time.deltaTime;
			if(m_PuzzleInQueue[i].m_DecayTimer <= 0)
			{
				tmpRemove.Add(m_PuzzleInQueue[i]);
			}
			else
			{
				// The slot width is the previous piece's smallest cell x subtracted from the
				// current piece's largest cell x, plus one. Both start at 0, so the first piece
				// always takes one cell. For example, previous cells x {0,1} and current cells x
				// {0,2} give 2 - 0 + 1 = 3 cells, which with a cell size of 50 moves this slot 150
				// further left.
				float localminx1 = 0;
				float localminx2 = 0;
				//calculate local distance here
				//calculate the distance on the left postion before this one
				if(i != 0)
				{
					for(int j = 0; j <  m_PuzzleInQueue[i-1].m_ItemSpace.Count; j++)
					{
						if(m_PuzzleInQueue[i-1].m_ItemSpace[j][0] < localminx1)
						{
							localminx1 = m_PuzzleInQueue[i-1].m_ItemSpace[j][0];
						}
					}
		
					//caculate the total distance on the right 
					for(int j = 0; j <  m_PuzzleInQueue[i].m_ItemSpace.Count; j++)
					{
						if(m_PuzzleInQueue[i].m_ItemSpace[j][0] > localminx2)
						{
							localminx2 = m_PuzzleInQueue[i].m_ItemSpace[j][0];
						}
					}
				}
				
				//now we know the unit offset
				float unitOffset = (localminx2 - localminx1) +1;
				
				//now we know the total x offset
				newXDistance -= (unitOffset * tmpUnit);
				
				Vector3 newPos = new Vector3(newXDistance, m_puzzleYLocation,0);
				Transform localTransform = m_PuzzleInQueue[i].transform;
				
				// Each frame moves the piece 10% of its remaining distance, so the easing speed
				// depends on frame rate.
				localTransform.localPosition = Vector3.Lerp(
					localTransform.localPosition, 
					newPos, 
					0.1f);
				
				
				m_PuzzleInQueue[i].m_CannotPlace = true;
			}
		}
		
		// The smoke instance is spawned only when the "Smoke" entry is not null, and it is
		// destroyed two seconds later.
		for(int i = tmpRemove.Count - 1 ; i >= 0; i--)
		{
			Vector3 tmpV = tmpRemove[i].transform.position; 
			
			//play a particle here
			ParticleSystem particle = BattleObjectManager.Instance.m_Particles["Smoke"];
			if(particle != null)
			{
				var instance = (ParticleSystem)Instantiate(particle, tmpV, Quaternion.identity);
	
				Destroy(instance.gameObject, 2.0f);
			}
			
			InventoryScript.Instance.DoneWithThisLoot(tmpRemove[i]);
			
			FollowerManager.Instance.ConvertJunkToGold();
			
			if(InventoryScript.Instance.m_DungeonEffect == Constants.DungeonEffect.Item_Death)
			{
				HeroScript.Instance.ReduceMaxHealth();
			}
		}
	}
	
	public void CreateNewLoot()
	{
		// A new piece starts at x = -500 on the row and eases toward its slot in the next
		// LateUpdate calls.
		LootObject tmpObject = (LootObject)Instantiate(m_Template,new Vector3(0,0,0), Quaternion.identity);
		tmpObject.transform.localPosition = new Vector3(-500,m_puzzleYLocation,0);
		m_PuzzleInQueue.Add(tmpObject);
	}
	
	public void TryCreatingNewLoot()
	{
		if(m_currentDungeonData == null)
			m_currentDungeonData = DataGlobals.Instance.GetCurrentDungeonData();
		
		if(m_currentDungeonData != null)
		{
			int min = m_currentDungeonData.MinDropCount;
			int max = m_currentDungeonData.MaxDropCount;
			
			// Unity's integer Random.Range excludes max, so min 1 and max 4 gives 1 to 3 pieces,
			// and equal values give exactly min.
			int randomnumber = UnityEngine.Random.Range(min,max);
			for(int i = 0; i < randomnumber; i++)
			{
				if(m_PuzzleInQueue.Count < 5)
				{
					CreateNewLoot();
				}
				else
					break;
			}
		}
	}
	
	/// <summary>
	/// AddToList ignores duplicates and RemoveFromList ignores pieces that are not queued, so
	/// either can be called repeatedly.
	/// </summary>
	public void AddToList(LootObject thisobject)
	{
		if(!m_PuzzleInQueue.Contains(thisobject))
			m_PuzzleInQueue.Add(thisobject);
	}
	
	public void RemoveFromList(LootObject thisobject)
	{
		if(m_PuzzleInQueue.Contains(thisobject))
		{
			m_PuzzleInQueue.Remove(thisobject);			
		}
	}
}
