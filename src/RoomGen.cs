/*
 * Builds a grid map of rooms and corridors from a seed at Awake, on cells 4 world units wide. Map
 * holds one int per cell at index x + z*MapSize: 0 is empty, positive values are room cells, -1 is
 * corridor, and -2 to -7 are room cells that carry a door. Awake puts the hall on the south edge
 * and the ballroom on the east edge, then fills the inside with randomly chosen and rotated rooms.
 * It then turns leftover cells into corridor, walls the border, and picks each corridor piece from
 * its neighbours. Every step draws from the one Random sequence started by the seed.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoomGen : MonoBehaviour {
	public int Seed;
	public int MapSize;
	public int MapSizeModifier;
	public bool PlaceDoors;
	public bool DoorStateRandom;
	/// <summary>
	/// Pos is in cells from the room's lower-left cell; Vertical marks a door on a north or south
	/// face, tested against the cells above and below it.
	/// </summary>
	[System.Serializable]
	public class Entrance {
		public Vector2 Pos;
		public bool Vertical;
		public Entrance(Entrance e){
			Vertical = e.Vertical;
			Pos = new Vector2(e.Pos.x,e.Pos.y);
		}
	}
	[System.Serializable]
	public class Rooms {
		public GameObject Room;
		public Vector2 Size;
		public Entrance[] DoorPos;
	}
	
	/// <summary>
	/// WayNibble holds open sides as bits 1 west, 2 north, 4 east, 8 south, and DoorNibble holds
	/// door sides in the same order shifted up four bits, matching FindScore.
	/// </summary>
	[System.Serializable]
	public class Corridors {
		public GameObject Corridor;
		public int WayNibble;
		public int DoorNibble;
	}
		
	public GameObject Placard;
	public GameObject DoorObject;
	public GameObject CorridorGround;
	public GameObject CorridorAlt;
	
	public Rooms Hall;
	public Rooms BalRoom;
	public Rooms[] RoomArray;
	public Corridors[] CorridorArray;
	
	GameObject LoadBar;
	GameObject LoadBarParent;
	
	int[] Map;
	/// <summary>
	/// The exclusive upper bound for picking from RoomArray; RecursifRoomGen lowers it for each
	/// retry and puts it back afterwards.
	/// </summary>
	int RandRange;
	/// <summary>
	/// This starts at 1, so the hall takes ID 1, the same value the ballroom writes, and
	/// BlockMapBorders leaves border cells holding 1 open.
	/// </summary>
	int RoomID = 1;
	bool Generated;
	
	/// <summary>
	/// Corridor templates indexed by a FindScore value; an index that no clone reaches stays null.
	/// </summary>
	private GameObject[] AllCorridors = new GameObject[255];
	List<GameObject> RoomList = new List<GameObject>();
	
	int LoadSize = 1;
	
	Dictionary<string, LightmapData[]> dictionaryLightmap = new Dictionary<string, LightmapData[]>();
	
	private int[] ArrayToZero(int size){
		int[] returnedArray = new int[size];
		for(int i = 0; i < size; i++){
			returnedArray[i] = 0;
		}
		return returnedArray;
	}
	
	/// <summary>
	/// Clones each corridor prefab four times off the map and files each clone under the score it
	/// fits after turning. The unshifted nibbles go with a -90° turn, and each later clone turns
	/// 90° more and rotates both nibbles one bit within their four bits. Example: WayNibble 12
	/// becomes 24, minus 15 gives 9, so bit 8 wraps to bit 1; DoorNibble 128 becomes 256 - 240 =
	/// 16. When two clones land on one index, the later one is kept.
	/// </summary>
	private void MakeAllCorridors(){
		for(int i = 0; i < CorridorArray.Length; i++){
			for(int j = 0; j < 4; j++){
				Corridors newCorridor = new Corridors();
				newCorridor.WayNibble = CorridorArray[i].WayNibble;
				newCorridor.DoorNibble = CorridorArray[i].DoorNibble;
				newCorridor.Corridor = Instantiate(CorridorArray[i].Corridor, new Vector3(-100,-100,100), Quaternion.identity) as GameObject;
				newCorridor.Corridor.transform.rotation = Quaternion.Euler(0,90*j - 90,0);
				
				for(int k = 0; k < j; k++){
					newCorridor.WayNibble = newCorridor.WayNibble << 1;
					if(newCorridor.WayNibble >= 16){
						newCorridor.WayNibble -= 15;
					}
					newCorridor.DoorNibble = newCorridor.DoorNibble << 1;
					if(newCorridor.DoorNibble >= 256){
						newCorridor.DoorNibble -= 240;
					}
				}
				
				AllCorridors[newCorridor.WayNibble | newCorridor.DoorNibble] = newCorridor.Corridor;
				AllCorridors[newCorridor.WayNibble | newCorridor.DoorNibble].transform.rotation = newCorridor.Corridor.transform.rotation;
			}
		}
	}
	
	// returns score, used as index in AllCorridors
	int FindScore(int i, int j){
		
		// Sums neighbour bits: a corridor adds 1 west, 2 north, 4 east, 8 south, and a door facing
		// this cell adds 16, 32, 64 or 128 on the same sides. i and j must lie in 1..MapSize-2.
		// Example: corridor east and south with a door north gives 4 + 8 + 32 = 44.
		int returnedValue = 0;
		
		if(Map[(i+1)+j*MapSize] == -1){ // -1 = corridor
			returnedValue += 4;
		}
		else if(Map[(i+1)+j*MapSize] == -2 || Map[(i+1)+j*MapSize] == -6){ // -2 = door -6 = door y 
			returnedValue += 64;
		}
		
		if(Map[(i-1)+j*MapSize] == -1){ // -1 = corridor
			returnedValue += 1;
		}
		else if(Map[(i-1)+j*MapSize] == -4 || Map[(i-1)+j*MapSize] == -7){ // -4 = door -7 = door x
			returnedValue += 16;
		}
		
		if(Map[i+(j+1)*MapSize] == -1){ // -1 = corridor
			returnedValue += 2;
		}
		else if(Map[i+(j+1)*MapSize] == -5){ // -5 = door
			returnedValue += 32;
		}
		
		if(Map[i+(j-1)*MapSize] == -1){ // -1 = corridor
			returnedValue += 8;
		}
		else if(Map[i+(j-1)*MapSize] == -3){ // -3 = door
			returnedValue += 128;
		}
		
		return returnedValue;
	}
	
	
	/// <summary>
	/// Turns a size and its doors by RotCount quarter turns; 0 and 4 change nothing. It writes into
	/// the Entrance objects it is given, so turns add up across calls. Example: a 3x2 room with a
	/// door at (0,1) becomes 2x3 with the door at (1,2) for RotCount 1, and RotCount 3 then gives
	/// back 3x2 and (0,1).
	/// </summary>
	void RotateRoom(ref Vector2 Size, Entrance[] DoorPos, int RotCount){
		
		if(RotCount == 1 || RotCount == 3){
			float temp = Size.x;
			Size.x = Size.y;
			Size.y = temp;
		}
		
		for(int j = 0; j < DoorPos.Length; j++){
			if(RotCount == 1){
			
				DoorPos[j].Vertical = !DoorPos[j].Vertical;
				float tempX = DoorPos[j].Pos.x;
				DoorPos[j].Pos.x = DoorPos[j].Pos.y;
				DoorPos[j].Pos.y = Size.y - 1 - tempX;
			
			}
			if(RotCount == 2){
			
				DoorPos[j].Pos.x = Size.x - 1 - DoorPos[j].Pos.x;
				DoorPos[j].Pos.y = Size.y - 1 - DoorPos[j].Pos.y;
			
			}
			if(RotCount == 3){
			
				DoorPos[j].Vertical = !DoorPos[j].Vertical;
				float tempY = DoorPos[j].Pos.y;
				DoorPos[j].Pos.y = DoorPos[j].Pos.x;
				DoorPos[j].Pos.x = Size.x - tempY - 1;
			
			}
		}
		
	}
	
	/// <summary>
	/// Tries to place a random room with its lower-left cell at (i, j). After a failure it retries
	/// at the same cell with RandRange one lower, so only earlier RoomArray entries stay eligible,
	/// down to 3; after that the cell stays 0.
	/// </summary>
	private void RecursifRoomGen(int i, int j){
		
		bool BuildSucceeded = true;
		
		int RandomRoomSelect = Random.Range(0, RandRange);		
		int Rot = Random.Range(0,4);
		
		Vector2 xSize = RoomArray[RandomRoomSelect].Size;
		// These are the Entrance objects held by RoomArray, so the turn below changes the
		// configured data until it is undone at the end.
		Entrance[] DoorPos = RoomArray[RandomRoomSelect].DoorPos;
		
		RotateRoom(ref xSize, DoorPos, Rot);
		
		// The room counts as locked when every door sits in row or column 1 or MapSize-2 along its
		// axis, and a room with no doors stays locked. A locked room gets an extra half turn, and
		// Rot follows it.
		bool locked = true;
		for(int j_xx = 0; j_xx < DoorPos.Length; j_xx++){
			if(DoorPos[j_xx].Vertical == false){
			
				if(DoorPos[j_xx].Pos.x+i != MapSize-2 && DoorPos[j_xx].Pos.x+i != 1){
					j_xx = DoorPos.Length;
					locked = false;
				}
			}
			else{
				if(DoorPos[j_xx].Pos.y+j != MapSize-2 && DoorPos[j_xx].Pos.y+j != 1){
					j_xx = DoorPos.Length;
					locked = false;
				}
			}
		}
			
		if(locked){
			RotateRoom(ref xSize, DoorPos, 2);
			Rot = (Rot+2)%4;
		}
		
		// Tests one cell beyond the room on each axis, so the north and east margin must also be
		// free; the bounds test comes first, so Map is never read past the edge.
		for(int x = 0; x < xSize.x+1; x++){
			for(int y = 0; y < xSize.y+1; y++){
				if(j+y >= MapSize || i+x >= MapSize){
					BuildSucceeded = false;
				}
				else if(Map[i+j*MapSize+x+y*MapSize] != 0){
					BuildSucceeded = false;
				}
			}
		}
				
		if(BuildSucceeded){
			// This is the footprint's centre: at i = 5 a 3-wide room has x centre 20 + 6 = 26.
			GameObject xRoomHold = (GameObject)Instantiate(RoomArray[RandomRoomSelect].Room, new Vector3(i*4+xSize.x*2,0,j*4+xSize.y*2), Quaternion.Euler(0,Rot*90,0));
			xRoomHold.name = "Room"+RoomID;
			xRoomHold.isStatic = true;
			
			// Writes RoomID over the footprint and -1 on the ring around it; the west and south
			// ring cells can overlap earlier margins.
			for(int x = 0; x < xSize.x; x++){
				for(int y = 0; y < xSize.y; y++){
					if(x == 0){
						Map[i+j*MapSize+x-1+y*MapSize] = -1;
						Map[i+j*MapSize+x-1+(y+1)*MapSize] = -1;
					}
					if(y == 0){
						Map[i+j*MapSize+x+(y-1)*MapSize] = -1;
						Map[i+j*MapSize+x+1+(y-1)*MapSize] = -1;
					}
					if(x == 0 && y == 0){
						Map[i+j*MapSize+x-1+(y-1)*MapSize] = -1;
					}
						
					Map[i+j*MapSize+x+y*MapSize] = RoomID;
					Map[i+j*MapSize+x+(y+1)*MapSize] = -1;
					Map[i+j*MapSize+x+1+y*MapSize] = -1;
					Map[i+j*MapSize+x+1+(y+1)*MapSize] = -1;
							
					for(int k = 0; k < DoorPos.Length; k++){
						if(x == DoorPos[k].Pos.x && y == DoorPos[k].Pos.y){
							if(!DoorPos[k].Vertical){ //Hotizontal
							
								if(Map[i+j*MapSize+x+1+y*MapSize] == -1){
									Map[i+j*MapSize+x+y*MapSize] = -4;
								}
								
								if(Map[i+j*MapSize+x-1+y*MapSize] == -1){
									Map[i+j*MapSize+x+y*MapSize] = -2;
								}
							}
							else if(DoorPos[k].Vertical){ //Vertical
								if(Map[i+j*MapSize+x+(y+1)*MapSize] == -1){
									Map[i+j*MapSize+x+y*MapSize] = -3;
								}
								if(Map[i+j*MapSize+x+(y-1)*MapSize] == -1){
									Map[i+j*MapSize+x+y*MapSize] = -5;
								}
							}
						}
					}
				}
			}
			
			RoomID++;
			RoomList.Add(xRoomHold);
		}
		
		// 4 - Rot undoes the whole turn, e.g. Rot 1 is undone by 3; without this, the next pick of
		// the same room would start from turned doors.
		RotateRoom(ref xSize, DoorPos, 4-Rot);
			
		if(!BuildSucceeded && RandRange > 3){
			RandRange--;
			RecursifRoomGen(i, j);
			RandRange++;
		}
	}
	
	/// <summary>
	/// A debug view that draws one cube per cell at (i-50, 0, j-50), coloured by code; cells with
	/// -6, -7 or other codes keep the default colour and position.
	/// </summary>
	void DisplayMapArray(){
		for(int i = 0; i < MapSize; i++){
			for(int j = 0; j < MapSize; j++){
				GameObject newObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
				
				if(Map[i+j*MapSize] == 0){
					newObject.renderer.material.color = new Color(0,0,0,1);
					newObject.transform.position = new Vector3(i-50,0,j-50);
				}
				if(Map[i+j*MapSize] >= 1){
					newObject.renderer.material.color = new Color(0.5f,0.5f,0.5f,1);
					newObject.transform.position = new Vector3(i-50,0,j-50);
				}
				if(Map[i+j*MapSize] == -1){
					newObject.renderer.material.color = new Color(0,0,1,1);
					newObject.transform.position = new Vector3(i-50,0,j-50);
				}
				if(Map[i+j*MapSize] == -2){
					newObject.renderer.material.color = new Color(0,1,0,1);
					newObject.transform.position = new Vector3(i-50,0,j-50);
				}
				if(Map[i+j*MapSize] == -3){
					newObject.renderer.material.color = new Color(1,0,0,1);
					newObject.transform.position = new Vector3(i-50,0,j-50);
				}
				if(Map[i+j*MapSize] == -4){
					newObject.renderer.material.color = new Color(1,0,1,1);
					newObject.transform.position = new Vector3(i-50,0,j-50);
				}
				if(Map[i+j*MapSize] == -5){
					newObject.renderer.material.color = new Color(1,1,0,1);
					newObject.transform.position = new Vector3(i-50,0,j-50);
				}
			}
		}
	}
	
	// for efficiency, placement functions has been split
	
	void PlaceHall(){
		// Picks the hall's first column on row 0; Random.Range's exclusive top keeps the hall and
		// its east margin at most at column MapSize-2.
		int ypos = Random.Range((int)Hall.Size.x, MapSize-(int)Hall.Size.x-1);
		
		GameObject RoomHold = (GameObject)Instantiate(Hall.Room, new Vector3(ypos*4+Hall.Size.x*2,0,Hall.Size.y*2), Quaternion.Euler(0,0,0));
		
		// Door:
		if(Network.isServer){
			GameObject xDoorLeft = (GameObject)Network.Instantiate(DoorObject, RoomHold.transform.position + new Vector3(-15.95f, 0, -10), Quaternion.Euler(0,90,0), 0);
			GameObject xDoorRight = (GameObject)Network.Instantiate(DoorObject, RoomHold.transform.position + new Vector3(15.95f, 0, -10), Quaternion.Euler(0,-90,0), 0);
		}
		
		
		RoomHold.isStatic = true;
		
		for(int x = 0; x < Hall.Size.x; x++){
			for(int y = 0; y < Hall.Size.y; y++){
				if(x == 0){
					Map[ypos+x-1+y*MapSize] = -1;
					Map[ypos+x-1+(y+1)*MapSize] = -1;
				}
					
				// Hall cells get RoomID, which is 1 here; no south margin is written, since row 0
				// is the map edge.
				Map[ypos+x+y*MapSize] = RoomID;
				Map[ypos+x+(y+1)*MapSize] = -1;
				Map[ypos+x+1+y*MapSize] = -1;
				Map[ypos+x+1+(y+1)*MapSize] = -1;
						
				for(int k = 0; k < Hall.DoorPos.Length; k++){
					if(x == Hall.DoorPos[k].Pos.x && y == Hall.DoorPos[k].Pos.y){
						// Horizontal hall doors use -7 and -6 instead of -4 and -2, so FindScore
						// still counts them but PlaceCorridors spawns no door there; the two doors
						// above stand in for them.
						if(!Hall.DoorPos[k].Vertical){ //Hotizontal
						
							if(Map[ypos+x+1+y*MapSize] == -1){
								Map[ypos+x+y*MapSize] = -7;
							}
							
							if(Map[ypos+x-1+y*MapSize] == -1){
								Map[ypos+x+y*MapSize] = -6;
							}
						}
						else if(Hall.DoorPos[k].Vertical){ //Vertical
							if(Map[ypos+x+(y+1)*MapSize] == -1){
								Map[ypos+x+y*MapSize] = -3;
							}
							if(Map[ypos+x+(y-1)*MapSize] == -1){
								Map[ypos+x+y*MapSize] = -5;
							}
						}
					}
				}
			}
		}
		
		RoomID++;
	}
	
	void PlaceBalRoom(){
		// The lower bound keeps the ballroom above the hall's rows, and the upper bound leaves
		// room for its north margin.
		int ypos = Random.Range((int)Hall.Size.y+1, MapSize-(int)BalRoom.Size.y-1);
		
		GameObject RoomHold = (GameObject)Instantiate(BalRoom.Room, new Vector3(MapSize*4-(int)BalRoom.Size.x*4+BalRoom.Size.x*2,0,ypos*4+BalRoom.Size.y*2), Quaternion.Euler(0,0,0));
		RoomHold.isStatic = true;
		
		for(int x = 0; x < BalRoom.Size.x; x++){
			for(int y = 0; y < BalRoom.Size.y; y++){
			
				if(x == 0){
					Map[MapSize-(int)BalRoom.Size.x+ypos*MapSize+x-1+y*MapSize] = -1;
					Map[MapSize-(int)BalRoom.Size.x+ypos*MapSize+x-1+(y+1)*MapSize] = -1;
				}
				if(y == 0){
					Map[MapSize-(int)BalRoom.Size.x+ypos*MapSize+x+(y-1)*MapSize] = -1;
					Map[MapSize-(int)BalRoom.Size.x+ypos*MapSize+x+1+(y-1)*MapSize] = -1;
				}
				if(x == 0 && y == 0){
					Map[MapSize-(int)BalRoom.Size.x+ypos*MapSize+x-1+(y-1)*MapSize] = -1;
				}
					
				// Writes 1 instead of RoomID and leaves RoomID unchanged, so BlockMapBorders keeps
				// the ballroom's east column open.
				Map[MapSize-(int)BalRoom.Size.x+ypos*MapSize+x+y*MapSize] = 1;
				Map[MapSize-(int)BalRoom.Size.x+ypos*MapSize+x+(y+1)*MapSize] = -1;
						
				for(int k = 0; k < BalRoom.DoorPos.Length; k++){
					if(x == BalRoom.DoorPos[k].Pos.x && y == BalRoom.DoorPos[k].Pos.y){
						if(!BalRoom.DoorPos[k].Vertical){ //Hotizontal
						
							if(Map[MapSize-(int)BalRoom.Size.x+ypos*MapSize+x+1+y*MapSize] == -1){
								Map[MapSize-(int)BalRoom.Size.x+ypos*MapSize+x+y*MapSize] = -4;
							}
							
							if(Map[MapSize-(int)BalRoom.Size.x+ypos*MapSize+x-1+y*MapSize] == -1){
								Map[MapSize-(int)BalRoom.Size.x+ypos*MapSize+x+y*MapSize] = -2;
							}
						}
						else if(BalRoom.DoorPos[k].Vertical){ //Vertical
							if(Map[MapSize-(int)BalRoom.Size.x+ypos*MapSize+x+(y+1)*MapSize] == -1){
								Map[MapSize-(int)BalRoom.Size.x+ypos*MapSize+x+y*MapSize] = -3;
							}
							if(Map[MapSize-(int)BalRoom.Size.x+ypos*MapSize+x+(y-1)*MapSize] == -1){
								Map[MapSize-(int)BalRoom.Size.x+ypos*MapSize+x+y*MapSize] = -5;
							}
						}
					}
				}
			}
		}
	}
		
	/// <summary>
	/// Goes column by column and tries a room at each inner cell still 0, then makes every inner
	/// cell that stayed 0 a corridor.
	/// </summary>
	void PlaceRooms(){
		// start at NW, going east 
		
		for(int i = 1; i < MapSize-1; i++){ // vertical
			for(int j = 1; j < MapSize-1; j++){ // horizontal
				if(Map[i+j*MapSize] == 0){
					RecursifRoomGen(i, j);
				}
			}
		}
		
		for(int i = 1; i < MapSize-1; i++){ // vertical
			for(int j = 1; j < MapSize-1; j++){ // horizontal
				if(Map[i+j*MapSize] == 0){
					Map[i+j*MapSize] = -1;
				}
			}
		}
	}
	
	/// <summary>
	/// For each border cell not holding 1, this spawns a placard where the inner neighbour is a
	/// door facing outward, and otherwise a 4-unit wall cube. Walled cells go back to 0 so that
	/// FindScore stops counting them as corridor, which is why this runs before PlaceCorridors.
	/// Index 0 of each edge is skipped.
	/// </summary>
	void BlockMapBorders(){
		
		for(int i = 1; i < MapSize; i++){
			
			if(Map[i+0*MapSize] != 1){
				if(Map[i+1*MapSize] == -5){
					Instantiate(Placard, new Vector3(i*4+2,0,3), Quaternion.Euler(0,90,0));
				}
				else{
					GameObject newObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
					newObject.renderer.material.color = new Color(0.5f,0.5f,0.5f,1);
					newObject.transform.position = new Vector3(i*4+2,2,1.95f);
					newObject.transform.localScale = new Vector3(4,4,4);
					Map[i+0*MapSize] = 0;
				}
			}
			
			if(Map[i+(MapSize-1)*MapSize] != 1){
				if(Map[i+(MapSize-2)*MapSize] == -3){
					Instantiate(Placard, new Vector3(i*4+2,0,MapSize*4-3), Quaternion.Euler(0,-90,0));
				}
				else{
					GameObject newObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
					newObject.renderer.material.color = new Color(0.5f,0.5f,0.5f,1);
					newObject.transform.position = new Vector3(i*4+2,2,(MapSize-1)*4+2.05f);
					newObject.transform.localScale = new Vector3(4,4,4);
					Map[i+(MapSize-1)*MapSize] = 0;
				}
			}
			
			if(Map[0+i*MapSize] != 1){
				if(Map[1+i*MapSize] == -2){
					Instantiate(Placard, new Vector3(3,0,4*i+2), Quaternion.Euler(0,180,0));
				}
				else{
					GameObject newObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
					newObject.renderer.material.color = new Color(0.5f,0.5f,0.5f,1);
					newObject.transform.position = new Vector3(1.95f,2,i*4+2);
					newObject.transform.localScale = new Vector3(4,4,4);
					Map[0+i*MapSize] = 0;
				}
			}
			
			if(Map[(MapSize-1)+i*MapSize] != 1){
				if(Map[(MapSize-2)+i*MapSize] == -4){
					Instantiate(Placard, new Vector3(MapSize*4-3,0,i*4+2), Quaternion.identity);
				}
				else{
					GameObject newObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
					newObject.renderer.material.color = new Color(0.5f,0.5f,0.5f,1);
					newObject.transform.position = new Vector3((MapSize-1)*4+2.05f,2,i*4+2);
					newObject.transform.localScale = new Vector3(4,4,4);
					Map[(MapSize-1)+i*MapSize] = 0;
				}
			}
		}
	}
	
	
	/// <summary>
	/// For each inner corridor cell, instantiates the piece for its score plus a floor tile. Score
	/// 15 (corridor on all four sides, no doors) uses CorridorAlt when Random.Range(0,5) returns 1
	/// of its values 0 to 4. With PlaceDoors set, the server also spawns a networked door on the
	/// open face of each cell coded -2 to -5.
	/// </summary>
	void PlaceCorridors(){
	
		for(int i = 1; i < MapSize-1; i++){ // vertical
			for(int j = 1; j < MapSize-1; j++){ // horizontal
				if(Map[i+j*MapSize] == -1){
					
					
					int index = FindScore(i,j);
					GameObject CHold;
					
					if(index == 15 && Random.Range(0,5) == 1){
						CHold = (GameObject)Instantiate(CorridorAlt, new Vector3(i*4+2,0,j*4+2), AllCorridors[index].transform.rotation);
					}
					else{
						CHold = (GameObject)Instantiate(AllCorridors[index], new Vector3(i*4+2,0,j*4+2), AllCorridors[index].transform.rotation);
					}
					
					
					CHold = (GameObject)Instantiate(CorridorGround, new Vector3(i*4+2,0,j*4+2), Quaternion.identity);
					CHold.isStatic = true;
				}
				if(PlaceDoors){
				// The server's own Random calls are undone after, so every peer keeps one sequence.
				int iSeed = Random.seed;
				if(Network.isServer){
					if(Map[i+j*MapSize] == -2){
						GameObject DoorHold = (GameObject)Network.Instantiate(DoorObject, new Vector3(i*4,0,j*4+2), Quaternion.Euler(0,90,0), 0);
						
						// Random.Range(0,3) gives 0, 1 or 2, so Use is called two times in three
						// when DoorStateRandom is set.
						if((Random.Range(0,3) > 0 ) && (DoorStateRandom == true))
						{
							Door DComponent = DoorHold.GetComponentInChildren<Door>();
							DComponent.Use();
						}
					}
					if(Map[i+j*MapSize] == -3){
						GameObject DoorHold = (GameObject)Network.Instantiate(DoorObject, new Vector3(i*4+2,0,j*4+4), Quaternion.Euler(0,180,0), 0);
						
						if((Random.Range(0,3) > 0 ) && (DoorStateRandom == true))
						{
						 	Door DComponent = DoorHold.GetComponentInChildren<Door>();
							DComponent.Use();
						}
					}
					
					if(Map[i+j*MapSize] == -4){
						GameObject DoorHold = (GameObject)Network.Instantiate(DoorObject, new Vector3(i*4+4,0,j*4+2), Quaternion.Euler(0,-90,0), 0);
						
						if((Random.Range(0,3) > 0 ) && (DoorStateRandom == true))
						{
							Door DComponent = DoorHold.GetComponentInChildren<Door>();
							DComponent.Use();
						}
					}
					
					if(Map[i+j*MapSize] == -5){
						GameObject DoorHold = (GameObject)Network.Instantiate(DoorObject, new Vector3(i*4+2,0,j*4), Quaternion.Euler(0,0,0), 0);
						
						if((Random.Range(0,3) > 0 ) && (DoorStateRandom == true))
						{					
							Door DComponent = DoorHold.GetComponentInChildren<Door>();
							DComponent.Use();
						}
					}
					
				} // server if
				Random.seed = iSeed;
			} // place doors
			}
		}
	}
	
	/// <summary>
	/// Adds MapSizeModifier cells per player beyond four, e.g. 6 players with a modifier of 2 add
	/// 4. The seed must be set before any Random call, the hall must precede the ballroom, whose
	/// row range reads Hall.Size, and MakeAllCorridors must precede PlaceCorridors.
	/// </summary>
	void Awake() {
		if(games_room.m_dicPlayers.Count > 4) {
			MapSize += ((games_room.m_dicPlayers.Count - 4) * MapSizeModifier);
		}
		Seed = games_room.m_iMapSeed;
		
		Random.seed = Seed;
		MakeAllCorridors();
		RandRange = RoomArray.GetLength(0);
		Map = ArrayToZero(MapSize*MapSize);
		PlaceHall();
		PlaceBalRoom();
		PlaceRooms();
		BlockMapBorders();
		PlaceCorridors();
		client.OnMapGenFinish();
	}
	
	// Use this for initialization
	void Start () {
	}
}
