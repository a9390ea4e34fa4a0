/*
 * Keeps one of three hero objects active and hands the game state over when the hero changes.
 * Awake clears Global.ActivePlayer, so SetActivePlayer treats the stored Global.hero as a fresh
 * choice. A switch copies position and tile state from the outgoing player to the chosen one and
 * records the choice in Global. It then parks the other two heroes on the same tile and hides
 * their bodies. Sprite ordering is refreshed after each switch and again in Start.
 */
using Assets._Project.Code.Scripts.GamePlaySound;
using UnityEngine;

public class CharacterManager : MonoBehaviour
{
    public static CharacterManager instance;
    public Player Player_Catboy;
    public Player Player_Gekko;
    public Player Player_Owlette;
    Player _Player_Chosen;

    void Awake()
    {
        instance = this;
        Global.ActivePlayer = null;
        // ActivePlayer was just cleared, so this call always takes the switch branch, but
        // TransferTileInfo copies nothing and the hero keeps its own placement.
        SetActivePlayer(Global.hero);
    }

    void Start()
    {
        SpriteOrderManager.instance.UpdateOrderZ();
        SpriteOrderManager.instance.UpdatePlayerOrderZ();
    }
    
    public void SetActivePlayer(Global.Hero hero)
    {
        // A hero value outside these three cases leaves _Player_Chosen as it was after the
        // previous call.
        switch (hero)
        {
            case Global.Hero.Catboy:
                _Player_Chosen = Player_Catboy;
                break;
            case Global.Hero.Owlette:
                _Player_Chosen = Player_Owlette;
                break;
            case Global.Hero.Gekko:
                _Player_Chosen = Player_Gekko;
                break;
        }

        if (Global.ActivePlayer == null || _Player_Chosen != Global.ActivePlayer)
        {
            // Must run before Global.ActivePlayer is overwritten, because the transfer reads the
            // outgoing player from that field.
            TransferTileInfo(_Player_Chosen);
            Global.ActivePlayer = _Player_Chosen;
            Global.hero = hero;
            disableAllPlayersBut(_Player_Chosen);
            SpriteOrderManager.instance.UpdatePlayerOrderZ();
        }
    }

    public void TransferTileInfo(Player to)
    {
        if (Global.ActivePlayer != null && Global.ActivePlayer != to)
        {
            to.transform.position = Global.ActivePlayer.transform.position;
            to.currentTile = Global.ActivePlayer.currentTile;
            to.leftTile = Global.ActivePlayer.leftTile;
            to.rightTile = Global.ActivePlayer.rightTile;
            to.tilesCleared = Global.ActivePlayer.tilesCleared;
            to.MoveToStatic(Global.ActivePlayer.currentTile);
            to.SetForMoveStart();
            // Position is assigned again after MoveToStatic and SetForMoveStart, so the new hero
            // ends exactly where the old one stood.
            to.transform.position = Global.ActivePlayer.transform.position;
            SpriteOrderManager.instance.UpdatePlayerOrderZ();
        }
    }

    public void SetPlayerTiles(Player player, FloorTile currentTile)
    {
        player.MoveToStatic(currentTile);
        player.SetForMoveStart();
    }

    /// <summary>
    /// Each hidden hero is first moved onto the chosen hero's tile and has its first-time journey
    /// turned off; the chosen hero is shown last.
    /// </summary>
    void disableAllPlayersBut(Player except)
    {
        if (except != Player_Catboy)
        {
            SetPlayerTiles(Player_Catboy, except.currentTile);
            Player_Catboy.enableFirstTimeUserJourney = false;
            disablePlayer(Player_Catboy);
        }

        if (except != Player_Owlette)
        {
            SetPlayerTiles(Player_Owlette, except.currentTile);
            Player_Owlette.enableFirstTimeUserJourney = false;
            disablePlayer(Player_Owlette);
        }

        if (except != Player_Gekko)
        {
            SetPlayerTiles(Player_Gekko, except.currentTile);
            Player_Gekko.enableFirstTimeUserJourney = false;
            disablePlayer(Player_Gekko);
        }

        enablePlayer(except);
    }

    void disablePlayer(Player player)
    {
        // Only the body GameObject is deactivated; nothing else on the Player is touched.
        player.playerVisuals.body.gameObject.SetActive(false);
    }
    void enablePlayer(Player player)
    {
        player.playerVisuals.body.gameObject.SetActive(true);
        player.playerVisuals.characterSwitchFX.SetActive(true);
        
        // The switch effect always shows, but the switch sound plays only while teamwork is
        // active.
        if (TeamworkPower.instance.isTeamworkActive)
        {
            SoundWrp.instance.PlayTWCharacterSwitch();
        }
    }
}
