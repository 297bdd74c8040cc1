using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using WebSocketSharp;
using System.Collections.Generic;
using System;

public class NetworkManager : MonoBehaviour
{


    // Incomming Data Types
    private enum IncomingNetworkDataTypes{
        DATA_TYPE_CONNECTED=1,
        DATA_TYPE_GAMEJOINED,
        DATA_TYPE_UPDATE,
        DATA_TYPE_WAITING_FOR_PLAYERS,
        DATA_TYPE_WAITING_FOR_SYNC,
        DATA_TYPE_REQUEST_SYNC,
        DATA_TYPE_START_GAME_IN,
        DATA_TYPE_PLAYER_JOINED,
        DATA_TYPE_PLAYER_LEFT,
        DATA_TYPE_GAMEENDED
    }

    // Outgoing Data Types
    private enum OutgoingDataTypes{
        JOIN_GAME,
        PONG,
        UPDATE
    }

    public string serverAddress;
    public int tickCount;//number of network ticks
    public float tickTime;//time when network tick started
    public PlayerSpawnerController spawner;//spawner that draws yourself
    public string userName;//the name of the player coming from playerprefs

    private WebSocket socket;
    
    public Transform player;//current transform of the player to send updates for
    
    public bool transmit;//transmit over the network or not
    public float transmitionRate;//transmition rate of the network coms

    private float nextTransmit;//time when the next transmition should happen

    //time that the countdown ui timer should start counting from
    //this is calculated and sent by the server
    private float delayStart;

    //prefab of network player controller
    public GameObject networkPlayerPrefab;

    //unique id of the network player, this is used to 
    //determine what updates we should apply to our player
    private string myUid;

    // ui of the player, used to switch the ui mode
    public MainUIController mainUI;

    // UI controller than handles the end of game screen
    public GameOverPanelController gameOverPanelController;

    // connect to the server using a websocket
    public void Connect(){
        // Each call builds a new socket, and Restart calls this again, so the old socket is only
        // replaced, never closed here.
        socket = new WebSocket(serverAddress);

        //attach events
        socket.OnMessage += OnMessage;
        socket.OnClose += OnClose;
        socket.OnError += OnError;

        // Handlers are attached before the connect starts, so a refusal or the first message
        // that comes at once is not missed.
        socket.ConnectAsync();
    }

    private void OnError(object sender, ErrorEventArgs e){
    }

    //close coonection
    void OnDisable(){
        // Throws if Connect was never called, since the socket is still null at that point.
        socket.Close();
    }

    // main entry point 
    // update ui state and try to connect
    void Start(){
        mainUI.gameState = MainUIController.GameState.ClientConnect;
        mainUI.UpdateUIState();
        // Loads the saved name, or the fallback when none is stored. A name typed on the start
        // panel replaces it only if connect runs after this.
        userName = PlayerPrefs.GetString("PlayerName", "TrollFace");
        Connect();
    }


    // update
    void Update(){
        if(transmit){
            Transmit();
        }
    }

    // when we get network data parse it into 
    // Json object then into data handlers
    private void OnMessage(object sender, MessageEventArgs m){
        // Runs on the websocket thread, so every handler reached from here queues its Unity work
        // on the main thread.
        JSONObject js = new JSONObject(m.Data);
        ParceJson(js);
    }

    //finished in progress means that the game has ended
    private void OnClose(object sender, CloseEventArgs m){
        Debug.Log(m.Reason + " "+ mainUI.gameState);
        // Ignores a close after FinishedGame, so the normal end of a race does not show the
        // connection error panel.
        if(mainUI.gameState != MainUIController.GameState.FinishedGame){
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() => {
                mainUI.gameState = MainUIController.GameState.ConnectionError;
                mainUI.UpdateUIState();
                mainUI.CleanUpPlayers();
            });
        }
    }

    private void Transmit(){
        // Sends at most once per transmitionRate seconds. For example, 0.1 gives about ten updates
        // a second.
        if(Time.time > nextTransmit){
            nextTransmit = Time.time + transmitionRate;
            Vector2 playerpos = Vector2.zero;

            // Sends the origin until SpawnPlayer has set the local player.
            if(player != null){
                playerpos = player.transform.position;
            }

            JSONObject o = new JSONObject(JSONObject.Type.OBJECT);
            o.AddField("t", (int)OutgoingDataTypes.UPDATE);
            o.AddField("x", playerpos.x);
            o.AddField("y", playerpos.y);
            SendToServer(o.ToString());
        }
    }

    //connect to the server, get unique id's and spawn current player
    public void JoinGame(){
        JSONObject o = new JSONObject(JSONObject.Type.OBJECT);
        o.AddField("t", (int)OutgoingDataTypes.JOIN_GAME);
        JSONObject player = new JSONObject(JSONObject.Type.OBJECT);
        player.AddField("name", userName);
        // The join request always starts the player at the origin, whatever spawn point is picked
        // later.
        player.AddField("x", 0);
        player.AddField("y", 0);
        o.AddField("player", player);
        SendToServer(o.ToString());
    }


    private void SendToServer(string message){
        socket.SendAsync(message, null);
    }
        
    // send network updates to other players
    private void HandleUpdate(JSONObject players){
        // The progress bar is updated for all players, including ourselves.
        DoOnMainThread.ExecuteOnMainThread.Enqueue(() => {
            //update own status bar
            mainUI.inGamePanel.CreateLevelProgressBar(players);
        });

        //calculate latency 
        float diff = System.DateTime.Now.Millisecond - tickTime;//difference between timestamps in milliseconds
        // Positions are applied by object name, so each remote object must be named after its uid,
        // as CreateNetworkPlayer does.
        for (int i = 0; i < players.Count; i++)
        {
            //we don't update ourselves, there's no need for that
            if(players[i].GetField("uid").str != myUid){
                UpdateNetworkPlayerPosition(players[i]);
            }
        }
        tickCount++;
        // Millisecond is only the 0 to 999 part of the current second, so tickTime drops back to a
        // low value every second.
        tickTime = System.DateTime.Now.Millisecond;
    }

    // every tick calculate where the players are based off the latest network
    // data received
    private  void UpdateNetworkPlayerPosition(JSONObject player)
    {
        DoOnMainThread.ExecuteOnMainThread.Enqueue(() => {
            // An update for a uid that has no object yet is dropped without error.
            GameObject obj = GameObject.Find(player.GetField("uid").str);
            if(obj != null){
                Vector2 newposition = new Vector2(player.GetField("x").n,player.GetField("y").n);
                NetworkPlayerController co = obj.GetComponent<NetworkPlayerController>();
                // Passes the send rate so the remote runner can spread each update over matching
                // fixed steps.
                co.AddPositionUpdate(newposition, transmitionRate);
            }
        });
    }

    //create a network controlled player to represent a remote player
    private void CreateNetworkPlayer(JSONObject player){
        DoOnMainThread.ExecuteOnMainThread.Enqueue(() => {
            GameObject npc = (GameObject)Instantiate(networkPlayerPrefab, new Vector3(player.GetField("x").n, player.GetField("y").n, 0), transform.rotation);
            // The name is set to the uid so later updates and removals can find this object with
            // GameObject.Find.
            npc.gameObject.name = player.GetField("uid").str;
            npc.GetComponent<NetworkPlayerController>().nameText.text = player.GetField("name").str;
        });
    }

    //parse a list of players and create them
    private void CreateNetworkPlayers(JSONObject players){
        for (int i = 0; i < players.Count; i++)
        {
            //don't create ourselves
            if(players[i].GetField("uid").str != myUid){
                CreateNetworkPlayer(players[i]);
            }
        }
    }

    // remove a player
    public void DestroyNetworkPlayer(JSONObject obj){
        DoOnMainThread.ExecuteOnMainThread.Enqueue(() => {
            GameObject player = GameObject.Find(obj.GetField("uid").str);
            if(player != null){
                Destroy(player);
            }
        });
    }

    // synced the players, send data about the players such as their start time
    public void sync(){
        JSONObject o = new JSONObject(JSONObject.Type.OBJECT);
        o.AddField("t", (int)OutgoingDataTypes.PONG);
        // The timestamp runs from year down to milliseconds with no separators.
        o.AddField("ts", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
        SendToServer(o.ToString());
    }

    //timer to start the game
    public IEnumerator StartGameIn(){
        // delayStart is in seconds, converted from the server's milliseconds before this coroutine
        // starts.
        yield return new WaitForSeconds(delayStart);
        StartGame();
    }

    //start the game
    public void StartGame(){
        // The state is set right away, but the panels only change when the main thread drains the
        // queue.
        mainUI.gameState = MainUIController.GameState.InGame;
        DoOnMainThread.ExecuteOnMainThread.Enqueue(() => {
            mainUI.UpdateUIState();
        });

        // Transmission begins only once the race starts, and the first update goes out on the next
        // Update.
        PlayerController.inGame = true;
        transmit = true;

    }

    //use the message type enums to determine what we should 
    //do with the data
    private void ParceJson(JSONObject obj){

        // The field is a float cast to the enum. Numbering starts at 1 to match the server, and
        // unknown values match no case and are ignored.
        switch ((IncomingNetworkDataTypes)obj.GetField("t").n){
            case IncomingNetworkDataTypes.DATA_TYPE_CONNECTED:
                JoinGame();
                break;

            case IncomingNetworkDataTypes.DATA_TYPE_GAMEJOINED:
                // The uid must be stored before players are created or updated, or our own entry
                // would be spawned as a remote runner.
                TrollFaceData.uid = myUid = obj.GetField("uid").str;
                DoOnMainThread.ExecuteOnMainThread.Enqueue(() => {
                    spawner.SpawnPlayer();
                });
                CreateNetworkPlayers(obj.GetField("players"));
                break;

            case IncomingNetworkDataTypes.DATA_TYPE_UPDATE:
                HandleUpdate(obj.GetField("players"));
                break;

            case IncomingNetworkDataTypes.DATA_TYPE_WAITING_FOR_PLAYERS:
                mainUI.gameState = MainUIController.GameState.WaitingForPlayers;
                DoOnMainThread.ExecuteOnMainThread.Enqueue(() => {
                    mainUI.UpdateUIState();
                });
                break;

            case IncomingNetworkDataTypes.DATA_TYPE_WAITING_FOR_SYNC:
                break;

            case IncomingNetworkDataTypes.DATA_TYPE_REQUEST_SYNC:
                sync();
                break;

            case IncomingNetworkDataTypes.DATA_TYPE_START_GAME_IN:
                mainUI.gameState = MainUIController.GameState.StartingGame;
                // The server sends d in milliseconds. For example, 3000 becomes a 3 second delay.
                this.delayStart = (obj.GetField("d").n/1000);
                mainUI.startingGamePanelController.countdownTime = (obj.GetField("d").n/1000);
                DoOnMainThread.ExecuteOnMainThread.Enqueue(() => {
                    mainUI.UpdateUIState();
                    // StartCoroutine must run on the main thread, so it is queued along with the
                    // UI change.
                    StartCoroutine("StartGameIn");
                });
                break;

            case IncomingNetworkDataTypes.DATA_TYPE_PLAYER_JOINED:
                if(obj.GetField("player").GetField("uid").str != myUid){
                    CreateNetworkPlayer(obj.GetField("player"));
                    DoOnMainThread.ExecuteOnMainThread.Enqueue(() => {
                        mainUI.waitingForNewPlayersPanel.PlayerJoined(obj.GetField("player"));
                    });
                }
                break;

            case IncomingNetworkDataTypes.DATA_TYPE_PLAYER_LEFT:
                // The whole message is passed on, and its top level uid field names the player to
                // remove.
                DestroyNetworkPlayer(obj);
                break;

            case IncomingNetworkDataTypes.DATA_TYPE_GAMEENDED:
                EndGame(obj);
                break;
        }
            
    }

    // end the game
    private void EndGame(JSONObject obj){
        // Stopping here means no more position updates follow the end message.
        transmit = false;
        // The state is set right away, so a close that comes before the queue is drained is
        // still seen as the normal end of the race.
        mainUI.gameState = MainUIController.GameState.FinishedGame;
        DoOnMainThread.ExecuteOnMainThread.Enqueue(() => {
            mainUI.UpdateUIState();
            gameOverPanelController.ShowResults(obj);
        });

    }
}
