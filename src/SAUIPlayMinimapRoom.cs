/*
 * Draws the room-and-door minimap for the blackout map mode. It shows a 3-by-2 grid of room
 * sprites with shared door sprites, plus markers for the local player, other players and weapon
 * items. Awake builds the grid from child object names, and UpdateInfo paints the current door
 * state and registers three map callbacks that then repaint doors and rooms as they open, close or
 * blink a warning. Update moves markers each frame and tracks the local player's room, using the
 * countdown stored by the notice callback to pick the room-change message.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAUIPlayMinimapRoom : GUIBase
{
  /// <summary>
  /// Sprites for one grid cell. Door slots 1 and 3 are the cell's own right and bottom doors, while
  /// slots 0 and 2 hold the sprite shared with the cell at x - 1 or y - 1.
  /// </summary>
  public class S_RoomObject
  {
    public UISprite uiSpriteRoom;
    public UISprite[] uiSpriteDoor = new UISprite[4];
  }

  public Transform            tmRoomList;
  public Transform            tmDoorList;
  public Color                colorNotice;
  public Color                colorClose;
  public UISprite             uiSpriteChar;
  public GameObject           goOther;
  public UISprite[]           uiSpriteOther;
  public GameObject           goItem;
  public Transform            tmPivot;
  /// <summary>
  /// Indexed as x + y * 3, so six cells cover three columns and two rows; the callbacks and
  /// blackout.room use the same index.
  /// </summary>
  private S_RoomObject[]      m_roomObject = new S_RoomObject[6];
  private UISprite[]          m_uiSpriteItem;
  /// <summary>
  /// Time accumulated by the notice callback since the last blink toggle.
  /// </summary>
  private float               m_fTime;
  /// <summary>
  /// Whole seconds left on the last close-door notice; Update reads it to choose the room-change
  /// message.
  /// </summary>
  private int                 m_nLeftTime;

  private GCryptValue<float>  m_cvShowCharTime;
  private GCryptValue<bool>   m_cvShowItem;
  private GCryptValue<int>    m_cvRoomIndex;

  public bool     showItem { get { return m_cvShowItem.value; } set { m_cvShowItem.value = value; } }
  public float    showCharTime { get { return m_cvShowCharTime.value; } set { m_cvShowCharTime.value = value; } }
  public int      roomIndex { get { return m_cvRoomIndex.value; } set { m_cvRoomIndex.value = value; } }

  public bool     inRoom
  {
    get
    {
      // True only when a map and player target exist and SAMapBlackout.IsInCloseRoom accepts the
      // target's position.
      if (null != SAPlayManager.Inst.map && null != SAPlayManager.Inst.objPlayerTarget)
        return (SAPlayManager.Inst.map as SAMapBlackout).IsInCloseRoom(SAPlayManager.Inst.objPlayerTarget.tmCache.position);
      return false;
    }
  }



  public override void Awake()
  {
    base.Awake();

    _FitPosition();
    SAUIFitManager.Inst.callbackResize += _FitPosition;

    for(int i=0; i<tmRoomList.childCount; ++i)
    {
      Transform tmRoom = tmRoomList.GetChild(i);
      // Room children are named x_y, e.g. "2_1" maps to index 2 + 1 * 3 = 5.
      string[] splitName = tmRoom.name.Split(new char[] { '_' });
      int x = GValueParse.IntParse(splitName[0]);
      int y = GValueParse.IntParse(splitName[1]);
      m_roomObject[x + (y * 3)] = new S_RoomObject();
      m_roomObject[x + (y * 3)].uiSpriteRoom = tmRoom.GetComponent<UISprite>();
    }

    for(int i=0; i<tmDoorList.childCount; ++i)
    {
      Transform tmDoor = tmDoorList.GetChild(i);
      string[] splitName = tmDoor.name.Split(new char[] { '_' });
      int x = GValueParse.IntParse(splitName[0]);
      int y = GValueParse.IntParse(splitName[1]);
      // Door children are named x_y_r or x_y_b; each door sits on the edge between two cells and
      // is stored in both.
      switch(splitName[2])
      {
      case "r":
        m_roomObject[x + (y * 3)].uiSpriteDoor[1] = tmDoor.GetComponent<UISprite>();
        // The last column has no right neighbour: for "2_0_r", 3 > 3 fails, so only room 2 slot 1
        // is set, while "1_0_r" also fills room 2 slot 0.
        if (3 > x + 1)
          m_roomObject[x + 1 + (y * 3)].uiSpriteDoor[0] = tmDoor.GetComponent<UISprite>();
        break;
      case "b":
        m_roomObject[x + (y * 3)].uiSpriteDoor[3] = tmDoor.GetComponent<UISprite>();
        // With two rows only y = 0 has a cell below, so "0_0_b" fills room 0 slot 3 and room 3
        // slot 2.
        if (2 > y + 1)
          m_roomObject[x + ((y + 1) * 3)].uiSpriteDoor[2] = tmDoor.GetComponent<UISprite>();
        break;
      }
    }

    {
      // Every child of goItem is an item marker slot, so the child count caps how many items can
      // be shown.
      Transform tmItem = goItem.transform;
      m_uiSpriteItem = new UISprite[tmItem.childCount];
      for(int i=0; i<m_uiSpriteItem.Length; ++i)
        m_uiSpriteItem[i] = tmItem.GetChild(i).GetComponent<UISprite>();
    }
  }


  public override bool Show(
    bool IsShow,
    E_POPUP_TYPE ePopup,
    E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
  {
    if (false == base.Show(IsShow, ePopup, eType))
      return false;

    // Showing repaints from the map. Hiding clears the reveal state, and roomIndex -1 matches no
    // room, so the next Update treats the player's room as a change.
    if (IsShow == true)
      UpdateInfo();
    else
    {
      showItem = false;
      showCharTime = 0f;
      roomIndex = -1;
    }

    return true;
  }


  private void Update()
  {
    if (null == SAPlayManager.Inst.objPlayerTarget)
      return;

    // Items are shown while showItem is set or the reveal timer is running.
    bool bShowMinimapItem = (true == showItem || 0f < showCharTime);
    if (goItem.activeSelf != bShowMinimapItem)
    {
      goItem.SetActive(bShowMinimapItem);
      // Slots are hidden on activation so markers from an earlier reveal don't linger before the
      // lists below refill them.
      if (bShowMinimapItem == true)
      {
        for (int i = 0; i < m_uiSpriteItem.Length; ++i)
          m_uiSpriteItem[i].gameObject.SetActive(false);
      }
    }

    // Counts down by frame delta and may end slightly below zero, which the 0f < checks treat as
    // expired.
    if (0 < showCharTime)
      showCharTime -= GDateTime.deltaTime;

    uiSpriteChar.cachedTransform.localPosition = SAUIPlayMinimap.GetPos(SAPlayManager.Inst.objPlayerTarget.tmCache.position);

    int arrayIndex = 0;
    // Each active, living player other than the local one takes the next slot. The marker is shown
    // only during the reveal timer or while that player has a Ward buff, but the slot is used
    // either way.
    foreach (KeyValuePair<int, SAObjectPlayer> pair in SAPlayManager.Inst.hashPlayer)
    {
      if (null == pair.Value)
        continue;
      if (pair.Value == SAPlayManager.Inst.myPlayer)
        continue;
      if (!pair.Value.gameObject.activeSelf || 0 >= pair.Value.hp)
        continue;

        if (0f < showCharTime || pair.Value.buff.Has(SACSVBuff.E_TYPE.Ward))
        {
          uiSpriteOther[arrayIndex].cachedTransform.localPosition = SAUIPlayMinimap.GetPos(pair.Value.tmCache.position);
          uiSpriteOther[arrayIndex].gameObject.SetActive(true);
        }
        else
          uiSpriteOther[arrayIndex].gameObject.SetActive(false);

      ++arrayIndex;
      if (uiSpriteOther.Length <= arrayIndex)
        break;
    }
    // Slots past the last player are hidden, e.g. three others with five sprites leave slots 3 and
    // 4 off.
    for (int i = arrayIndex; i < uiSpriteOther.Length; ++i)
      uiSpriteOther[i].gameObject.SetActive(false);


    if (true == goItem.activeSelf)
    {
      arrayIndex = 0;
      // Weapon items fill slots first, then item boxes whose item has weaponChange set, until the
      // slots run out.
      foreach (KeyValuePair<int, SAObjectWeaponItem> pair in SAPlayManager.Inst.weaponItem.hashData)
      {
        m_uiSpriteItem[arrayIndex].cachedTransform.localPosition = SAUIPlayMinimap.GetPos(pair.Value.tmCache.position);
        m_uiSpriteItem[arrayIndex].gameObject.SetActive(true);
        ++arrayIndex;
        if (m_uiSpriteItem.Length <= arrayIndex)
          break;
      }

      foreach (KeyValuePair<int, SAMapObjectItemBox> pair in SAPlayManager.Inst.map.hashItemBox)
      {
        if (m_uiSpriteItem.Length <= arrayIndex)
          break;
        // Boxes with item ID 0 are skipped.
        if (0 == pair.Value.itemID)
          continue;

        SACSVInGameItem.S_Data csvItem = pair.Value.objItem.csv;
        if (true == csvItem.weaponChange.value)
        {
          m_uiSpriteItem[arrayIndex].cachedTransform.localPosition = SAUIPlayMinimap.GetPos(pair.Value.objItem.tmCache.position);
          m_uiSpriteItem[arrayIndex].gameObject.SetActive(true);
          ++arrayIndex;
          if (m_uiSpriteItem.Length <= arrayIndex)
            break;
        }
      }

      for (int i = arrayIndex; i < m_uiSpriteItem.Length; ++i)
        m_uiSpriteItem[i].gameObject.SetActive(false);
    }


    var csvMap = SAPlayManager.Inst.csvMap;
    // Room tracking runs only on blackout maps.
    if (csvMap.type.value == SACSVMap.E_TYPE.Blackout && null != SAPlayManager.Inst.myPlayer)
    {
      // This local shadows the roomIndex property; this.roomIndex below is the stored value.
      int roomIndex = (SAPlayManager.Inst.map as SAMapBlackout).GetRoomIndex(SAPlayManager.Inst.myPlayer.tmCache.position);
      if (this.roomIndex != roomIndex)
      {
        SAActon.Log(SAActon.E_TYPE.MoveRoom, roomIndex + 1, 1);   // 0부터 시작해서
        this.roomIndex = roomIndex;

        // While a countdown is running, a message plays only if the player entered a room that is
        // closing. Once the countdown is over, PlayObjectMessage(false) is sent on every room
        // change.
        if (0 < m_nLeftTime)
        {
          if (true == inRoom && true == (SAPlayManager.Inst.map as SAMapBlackout).closeRoom)
            GUIManager.Inst.Get<SAUIPlayMessage>().PlayObjectMessage(true);
        }
        else
          GUIManager.Inst.Get<SAUIPlayMessage>().PlayObjectMessage(false);
      }
    }
  }


  public void UpdateInfo()
  {
    // Precondition: the current map is a SAMapBlackout.
    SAMapBlackout blackout = SAPlayManager.Inst.map as SAMapBlackout;
    int lastRoomIndex = blackout.GetAllCloseLastRoomIndex();

    for (int i = 0; i < blackout.room.Length; ++i)
    {
      // A room with all doors closed is tinted closed, except the room GetAllCloseLastRoomIndex
      // returns, which stays hidden.
      if (true == blackout.room[i].allCloseDoor && lastRoomIndex != i)
      {
        m_roomObject[i].uiSpriteRoom.color = colorClose;
        m_roomObject[i].uiSpriteRoom.gameObject.SetActive(true);
      }
      else
        m_roomObject[i].uiSpriteRoom.gameObject.SetActive(false);

      for (int j = 0; j < blackout.room[i].door.Length; ++j)
      {
        // Null door entries are skipped, so those slots keep their sprite state.
        if (null != blackout.room[i].door[j])
        {
          if (true == blackout.room[i].door[j].isOpen)
            m_roomObject[i].uiSpriteDoor[j].gameObject.SetActive(false);
          else
          {
            m_roomObject[i].uiSpriteDoor[j].color = colorClose;
            m_roomObject[i].uiSpriteDoor[j].gameObject.SetActive(true);
          }
        }
      }
    }


    // Assignment replaces any earlier callbacks, so calling UpdateInfo again does not register
    // twice.
    blackout.callbackCloseDoor         = OnCloseDoorCB;
    blackout.callbackCloseDoorNotice   = OnClosDoorNoticeCB;
    blackout.callbackOpenDoor          = OnOpenDoorCB;

    // Markers start hidden, and Update reveals them on its next pass.
    for (int i = 0; i < uiSpriteOther.Length; ++i)
      uiSpriteOther[i].gameObject.SetActive(false);
    goItem.SetActive(false);

    this.roomIndex = -1;
  }


  private void _FitPosition()
  {
    // On the _IPhoneX ratio the pivot moves 51 units along x, and every other ratio resets it to
    // the origin. Awake also registers this to run on each resize.
    var ratio = SAUIFitManager.ratio;

    switch (ratio)
    {
    case SAUIFitManager.E_RATIO._IPhoneX:
      tmPivot.localPosition = new Vector3(51f, 0f, 0f);
      break;

    default:
      tmPivot.localPosition = Vector3.zero;
      break;
    }
  }



  private void OnOpenDoorCB(int roomIndex, int doorIndex)
  {
    // Opening a door hides that door and the cell's closed-room tint.
    m_roomObject[roomIndex].uiSpriteDoor[doorIndex].gameObject.SetActive(false);

    m_roomObject[roomIndex].uiSpriteRoom.gameObject.SetActive(false);
  }


  private void OnCloseDoorCB(int roomIndex, int doorIndex, bool allCloseDoor)
  {
    m_roomObject[roomIndex].uiSpriteDoor[doorIndex].color = colorClose;
    m_roomObject[roomIndex].uiSpriteDoor[doorIndex].gameObject.SetActive(true);

    // The room tint shows only when the map reports every door of the room closed.
    if (true == allCloseDoor)
    {
      m_roomObject[roomIndex].uiSpriteRoom.color = colorClose;
      m_roomObject[roomIndex].uiSpriteRoom.gameObject.SetActive(true);
    }
    else
      m_roomObject[roomIndex].uiSpriteRoom.gameObject.SetActive(false);  
  }


  private void OnClosDoorNoticeCB(int roomIndex, int doorIndex, bool roomClose, int leftTimestamp)
  {
    // Frame delta accumulates across calls. Each time it reaches 0.1 seconds, the door sprite, and
    // the room sprite when roomClose is set, flips visibility in the notice colour, so they blink.
    m_fTime += GDateTime.deltaTime;
    if (0.1f <= m_fTime)
    {
      m_roomObject[roomIndex].uiSpriteDoor[doorIndex].color = colorNotice;
      m_roomObject[roomIndex].uiSpriteDoor[doorIndex].gameObject.SetActive(!m_roomObject[roomIndex].uiSpriteDoor[doorIndex].gameObject.activeSelf);

      if (true == roomClose)
      {
        m_roomObject[roomIndex].uiSpriteRoom.color = colorNotice;
        m_roomObject[roomIndex].uiSpriteRoom.gameObject.SetActive(!m_roomObject[roomIndex].uiSpriteRoom.gameObject.activeSelf);
      }

      m_fTime = 0f;
    }


    // Milliseconds become whole seconds by truncation, e.g. 9800 becomes 9, so the block below
    // runs once per change of second.
    int nLeftTimestamp = leftTimestamp / 1000;
    if (m_nLeftTime != nLeftTimestamp)
    {
      var blackout = SAPlayManager.Inst.map as SAMapBlackout;
      if (0 < nLeftTimestamp)
      {
        bool playFX = false;
        if (true == roomClose)
        {
          // The warning sound and messages play only when the closing room is the one the player
          // target is in.
          playFX = inRoom;

          if (true == playFX)
          {
            // 사운드
            GSoundManager.Inst.Add(
              GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.INGAME_WARNING),
              false,
              null,
              false);

            // At 9 seconds left the object message plays with true; other seconds use the default.
            if (9f == nLeftTimestamp)
              GUIManager.Inst.Get<SAUIPlayMessage>().PlayObjectMessage(true);
            else
              GUIManager.Inst.Get<SAUIPlayMessage>().PlayObjectMessage();
          }
        }

        GUIManager.Inst.Get<SAUIPlayMessage>().CloseDoor(nLeftTimestamp, playFX);
        // The close-room effect follows playFX, so it is off when the player is outside or the
        // room is not closing.
        blackout.selectObjCloseRoomFX.play = playFX;
      }

      // Stored even at zero or below, so Update's room-change check sees that the countdown has
      // ended.
      m_nLeftTime = nLeftTimestamp;
    }
  }
}
