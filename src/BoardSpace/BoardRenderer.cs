/*
 * Runs the board view for the current player's turn as a per-frame state machine driven by Update.
 * A move starts with startMove or resumeMove: each frame in MOVING pans the camera, and when a
 * full space has been crossed the grid point advances and the space decides whether to keep going,
 * stop or silently stop. A warp starts with startWarp, then moves through spin, network wait,
 * position swap, fade-in and a dialog box before ending the turn. All state is static and shared
 * with the nested Avatar map object, which keeps itself pinned to a fixed screen point as the
 * camera moves.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using AvatarParty.Misc;
using AvatarParty.Audio;
using AvatarParty.Avatars;
using AvatarParty.World;
using AvatarParty.Network;
using AvatarParty.Game;

using CustomAvatarAnimation;

	namespace AvatarParty.BoardSpace
	{

	   public static class BoardRenderer
	   {

	      /// <summary>
	      /// The warp states run in declared order: WARP_START, then WARP_WAIT_FOR_DATA, then
	      /// WARP_END, then WARP_DIALOG_BOX, and after that endTurn sets TURN_DONE.
	      /// </summary>
	      private enum State { STOPPED, MOVING, TURN_DONE, GAME_DONE, WARP_START, WARP_WAIT_FOR_DATA, WARP_END, WARP_DIALOG_BOX }

	      /// <summary>
	      /// A map object for the current player's avatar; it never moves in screen terms, because
	      /// its world bounds are recomputed from the camera rectangle.
	      /// </summary>
	      public class Avatar : WorldMapObject
	      {

            public Avatar(WorldMapLayer layer) : base(layer, new Rectangle(0, 0, 95, 235)) {
	            }

	            /// <summary>
	            /// Puts the 95x235 bounds so the screen anchor (640, 490) falls 47 px from the left
	            /// edge and 200 px below the top; the bounds are only replaced when the position
	            /// has changed.
	            /// </summary>
	            public void updateFromCameraPt() {
	               Rectangle camRect = getLayer().getWorldMap().getCameraRect();
	              
	               int objX = camRect.X + AVATAR_SCREEN_X - 47;
	               int objY = camRect.Y + AVATAR_SCREEN_Y - 200;

	               Rectangle bounds = getBoundsRect();
	               if (bounds.X != objX || bounds.Y != objY) {
	                  setBoundsRect(new Rectangle(objX, objY, bounds.Width, bounds.Height));
	               }
	            }

	      public override WorldMapObjectType getObjectType() {
	         return WorldMapObjectType.PLAYER;
	      }

	      public override void Update(GameTime gameTime) {

	      }

	      /// <summary>
	      /// Ignores drawBounds and draws the shadow and the 3D avatar at fixed screen positions,
	      /// so nothing is drawn until Update has picked up an avatar.
	      /// </summary>
	      public override void Draw(SpriteBatch sb, Rectangle drawBounds) {
                  if (BoardRenderer.currentAvatar != null)
                  {
                     sb.Draw(WorldSpriteHashtable.GetSprite("avatarshadow"),
                     new Rectangle(643, 510, 120, 76), null, Color.Black, 0f, new Vector2(50, 50), SpriteEffects.None, 0f);
                     BoardRenderer.currentAvatar.Draw(sb);
                  }
	    	    	}
	   }


	   /// <summary>
	   /// The screen pixel where the avatar stands; getCameraPtForSpace and
	   /// Avatar.updateFromCameraPt both subtract or add this, so the two must stay in step.
	   /// </summary>
	   private const int AVATAR_SCREEN_X = 640;
	   private const int AVATAR_SCREEN_Y = 490;
	   /// <summary>
	   /// Pixels of camera pan per Update while moving.
	   /// </summary>
	   private const int AVATAR_MOVE_SPEED = 7;

	   private static WorldMap map;
	   private static State currentState;
	   private static int animationFrame;

	 
	   private static Point currentSpacePt;
	   private static AvatarWrapper currentAvatar;

	   private static int spacesToMoveTotal;
	   private static int spacesMoved;
	   private static bool isReversed;
	   private static Direction moveDirection;

	   /// <summary>
	   /// Pixels travelled into the next space; it is reset in startMove and carried over with a
	   /// modulo at each space boundary.
	   /// </summary>
	   private static int intraSpaceMoveOffset;
	 

	   private static string spacesToGoString;
	   private static Color spacesToGoColour;

	   private static float avatarRotation;
	   /// <summary>
	   /// Player IDs of the two players swapping places; warper1 is always the player whose turn it
	   /// is.
	   /// </summary>
	   private static byte warper1;
	   private static byte warper2;
	   private static bool warpDataSet;

	   public static void setMap(WorldMap newMap) {
	      map = newMap;
	      doUpdateAvatarObject();
	   }
	    

	   public static void Update(GameTime gameTime) {
           map.Update(gameTime);

           // After beginTurnAtSpace clears currentAvatar, the next frame fetches the new player's
           // avatar, faces it down and makes it stand; the avatar gets no Update call on the frame
           // it is picked up.
           if (currentAvatar == null && BoardGameLogic.getCurrentPlayer() != null)
           {

	         currentAvatar = BoardGameLogic.getCurrentPlayer().getAvatar();
	         if (currentAvatar != null) {
			   setAvatarForDirection(Direction.DOWN, false);
	     
			   currentAvatar.setView(Matrix.CreateLookAt(new Vector3(0f, 3.0f, 5.5f), new Vector3(0f, 1.1f, 0f), Vector3.Up));
			   currentAvatar.setFacialExpression(null); 
			   currentAvatar.setAnimationStanding();

			   doUpdateAvatarObject();
	         }

           }
           else if (currentAvatar != null)
           {
              currentAvatar.Update(gameTime);
           }


	      switch(currentState) {

	         case State.MOVING:

	            intraSpaceMoveOffset += AVATAR_MOVE_SPEED;

	            moveCameraByDirection(AVATAR_MOVE_SPEED, moveDirection);

	            int newSpaceWidth = BoardSpaceWorldTypes.spaceSizeForDirection(moveDirection);

	            // When the offset reaches the size of a space in this direction, the grid point
	            // steps one space and the space walked onto picks the action.
	            if (intraSpaceMoveOffset >= newSpaceWidth) {

	               // Keeps the leftover pixels, so a step that overshoots by 3 px starts the next
	               // space 3 px in and the pan stays smooth.
	               intraSpaceMoveOffset %= newSpaceWidth;

	               BoardSpacesHashMap.getNewPosition(moveDirection, ref currentSpacePt.X, ref currentSpacePt.Y);
	               WorldMapBoardSpace movedToSpace = BoardSpacesHashMap.getSpaceAt(currentSpacePt.X, currentSpacePt.Y);
                  
                   // NOTHING moves on without counting the space; DECREMENT and STOP both count it
                   // and play a sound, and STOP ends the move even when spaces remain.
                   BoardSpaceAction action = movedToSpace.onWalkOver(isReversed);
	               switch (action) {
	                  case BoardSpaceAction.NOTHING:
	                     moveToNewSpace();
	                     break;

	                  case BoardSpaceAction.DECREMENT: //makes game board continue to move
	                  case BoardSpaceAction.STOP: //does not continue to move
	                  		spacesMoved++;
	                  		playSpaceSound();

							// Saving the space before onLand means the landing logic sees the
							// player's updated grid point.
							if (spacesMoved >= spacesToMoveTotal || action == BoardSpaceAction.STOP) {
								if (currentAvatar != null) {
							  		currentAvatar.setAnimationStanding();
								}
								stopAndSaveSpace();
								movedToSpace.onLand();
							}
							else {
								moveToNewSpace();
							}
	                     break;


	                  // Ends the move at once, with no count and no sound.
	                  case BoardSpaceAction.SILENT_STOP: //silent stop
	                     if (currentAvatar != null) {
							currentAvatar.setAnimationStanding();
						 }
	                     stopAndSaveSpace(); //stop animation and save
	                     movedToSpace.onLand();
	                     break;
	               }
	            }
	            break;

	         case State.WARP_START:
	            animationFrame++;
				// Integer division makes the spin speed up: frame 1 turns 0.01 rad, frames 2 and 3
				// turn 0.02, frames 4 and 5 turn 0.03.
				avatarRotation -= 0.01f * ((animationFrame / 2) + 1);
				if (currentAvatar != null) {
				    currentAvatar.setWorld(Matrix.CreateRotationY(avatarRotation));
				}

	            // The white fade starts at frame 120, which gives it 100 frames before the state
	            // changes at frame 220.
	            if (animationFrame == 120) {
	               ScreenFade.reset(Color.White, true, 50);
	            }
	     
	            if (animationFrame >= 220) {
	               currentState  = State.WARP_WAIT_FOR_DATA;
	            }

	            break;

	         case State.WARP_WAIT_FOR_DATA:
	            if (warpDataSet) {
	               IPlayerData warpee1 = PlayersData.get(warper1);
				    IPlayerData warpee2 = PlayersData.get(warper2);

				    // If either player can't be found, the method returns and this state tries
				    // again next frame.
				    if (warpee1 == null || warpee2 == null) {
				        return;
				    }

				    // Swaps the two grid points, then recentres the camera on the current player's
				    // new space. beginTurnAtSpace sets STOPPED, and the next line overwrites that.
				    Point swap = warpee1.gameData.spaceGridPt;
	                warpee1.gameData.spaceGridPt = warpee2.gameData.spaceGridPt;
	                warpee2.gameData.spaceGridPt = swap;
	                beginTurnAtSpace(BoardGameLogic.getCurrentPlayer());

	                currentState = State.WARP_END;
	                ScreenFade.reset(Color.White, false, 40);
	                animationFrame = 0;
	            } else {

	               // Reads every pending WARP message, so the last one read supplies the pair. The
	               // local or CPU player has already set warpDataSet in startWarp.
	               for (MessageWarp m = (MessageWarp)OnlineMessageManager.findMessage(NetworkMessageID.WARP);m != null;m = (MessageWarp)OnlineMessageManager.findMessage(NetworkMessageID.WARP)) {
	                  warper1 = m.playerOne;
	                  warper2 = m.playerTwo;
	                  warpDataSet = true;
	               }
	            }
	            break;

	         case State.WARP_END:
	            animationFrame++;

	            // After 50 frames the dialog is built. A missing player returns early and this
	            // check is repeated on later frames.
	            if (animationFrame >= 50) {

	               UIDialogBox.reset();

	               IPlayerData warpee1 = PlayersData.get(warper1);
	               IPlayerData warpee2 = PlayersData.get(warper2);

	               if (warpee1 == null || warpee2 == null) {
	                   return;
	               }

	                UIDialogBox.addString(warpee1.getGamertag() + " and " + warpee2.getGamertag() + "\nchanged places.");
	                currentState = State.WARP_DIALOG_BOX;
	            }
	            break;

	         // The turn ends only once the player has dismissed the dialog.
	         case State.WARP_DIALOG_BOX:
	            if (UIDialogBox.isDone()) {
	               endTurn();
	            }

	            break;

	      }
	   }

    
	   /// <summary>
	   /// Reversed moves show the remaining count as a negative red number, for example 3 left
	   /// shows "-3", and forward moves show it in blue; the text is empty once nothing remains.
	   /// </summary>
	   private static void updateSpacesToGo() {
	      int spacesToGo = getSpacesToMove();
	      if (spacesToGo == 0)
	         spacesToGoString = "";
	      else  {
	         if (isReversed) {
	            spacesToGoColour = Color.Red;
	            spacesToGo *= -1;//show reverse # of spaces
	         }
	         else
	            spacesToGoColour = Color.Blue;
	         spacesToGoString = spacesToGo.ToString();
	      }
	   }

	   public static void Draw(SpriteBatch sb) {

	      map.Draw(sb);

	      switch (currentState)
	      {
	      case State.MOVING:

	         FontHandler.bubbleText(sb, spacesToGoString, new Vector2(630f, 220f), spacesToGoColour);
	         break;
	      }
	   }

	   /// <summary>
	   /// Takes the pixel centre of the grid cell and subtracts the avatar's screen anchor, so that
	   /// the camera puts the cell's centre under the avatar.
	   /// </summary>
	   private static Point getCameraPtForSpace(Point space) {

	      Point cameraPt = new Point();

	      cameraPt.X = (space.X * BoardSpaceWorldTypes.SPACE_WIDTH) + BoardSpaceWorldTypes.SPACE_WIDTH / 2;
	      cameraPt.Y = (space.Y * BoardSpaceWorldTypes.SPACE_HEIGHT) + BoardSpaceWorldTypes.SPACE_HEIGHT / 2;

	      cameraPt.X -= AVATAR_SCREEN_X;
	      cameraPt.Y -= AVATAR_SCREEN_Y;

	      return cameraPt;
	   }

	   private static void moveCameraByDirection(int amount, Direction dir) {
	      switch (dir) {
	         case Direction.DOWN:
	            map.moveCameraByDelta(0, amount);
	            break;

	         case Direction.LEFT:
	            map.moveCameraByDelta(-amount, 0);
	            break;

	         case Direction.RIGHT:
	            map.moveCameraByDelta(amount, 0);
	            break;

	         case Direction.UP:
	            map.moveCameraByDelta(0, -amount);
	            break;
	      }
	   }

	   /// <summary>
	   /// Called after spacesMoved is incremented. Forward uses the count moved, so the second step
	   /// plays "moveforward-2". Reverse uses 8 minus the remaining count, so with 3 total the
	   /// first step leaves 2 and plays "moveback-6".
	   /// </summary>
	   public static void playSpaceSound() {
	      string soundName = null;

	      if (isReversed) {
	         int sound = 8-getSpacesToMove();
	         soundName = "moveback-" + sound.ToString();
	      }
	      else
	         soundName = "moveforward-" + spacesMoved.ToString();

	      MusicHandler.playSoundEffect(soundName);
	   }

	   /// <summary>
	   /// A negative amount means a reverse move of that many spaces, for example -2 gives total 2
	   /// with isReversed set.
	   /// </summary>
	   public static void startMove(int amount) {

	      startAvatarRunning();

	      spacesToMoveTotal = Math.Abs(amount);
	      isReversed = amount < 0;

	      spacesMoved = 0;
	      intraSpaceMoveOffset = 0;

	      moveToNewSpace();
	   }

	   public static void resumeMove() {
	      startAvatarRunning();
	      moveToNewSpace();
	   }

	   /// <summary>
	   /// Direction comes from the space being left: its backDirection when reversed, otherwise its
	   /// forwardDirection. The text, state, facing and avatar object are all refreshed for that
	   /// step.
	   /// </summary>
	   private static void moveToNewSpace() {

	      updateSpacesToGo();

	      WorldMapBoardSpace space = BoardSpacesHashMap.getSpaceAt(currentSpacePt.X, currentSpacePt.Y);

	      moveDirection = isReversed ? space.backDirection : space.forwardDirection;

	      currentState = State.MOVING;
	      setAvatarForDirection(moveDirection, isReversed);

	      doUpdateAvatarObject();
	   }

	   private static int getSpacesToMove() {
	      return spacesToMoveTotal - spacesMoved;
	   }

	   /// <summary>
	   /// Clears currentAvatar so Update fetches this player's avatar, and jumps the camera to the
	   /// player's saved space.
	   /// </summary>
	   public static void beginTurnAtSpace(IPlayerData playerData) {
	      if (playerData == null) {
	         return;
	      }
	      currentSpacePt = playerData.gameData.spaceGridPt;
	      currentAvatar = null;
	      Point spaceSC = getCameraPtForSpace(currentSpacePt);
	      map.moveCameraTo(spaceSC.X, spaceSC.Y);
	      
	      doUpdateAvatarObject();
	      currentState = State.STOPPED;
	   }

	   /// <summary>
	   /// The state becomes STOPPED even when there is no current player; the space is only saved
	   /// when there is one.
	   /// </summary>
	   public static void stopAndSaveSpace() {
	      currentState = State.STOPPED;
	      IPlayerData currentPlayer = BoardGameLogic.getCurrentPlayer();

	      if (currentPlayer == null) {
	          return;
	      }
	      currentPlayer.gameData.spaceGridPt = currentSpacePt;
	      doUpdateAvatarObject();
	   }

	   public static void endTurn() {
	      currentState = State.TURN_DONE;
	   }

	   /// <summary>
	   /// A finished game also counts as an ended turn.
	   /// </summary>
	   public static bool isTurnEnded() {
	      return (currentState == State.TURN_DONE || currentState == State.GAME_DONE);
	   }

	   public static bool isGameFinished() {
	      return currentState == State.GAME_DONE;
	   }

	   public static Point getCurrentSpace() {
	      return currentSpacePt;
	   }

	   /// <summary>
	   /// UP falls through at 0; LEFT gives PI/2, DOWN gives PI and RIGHT gives 3PI/2. Reversal
	   /// adds PI, so a reversed LEFT gives 3PI/2. NONE returns 0 whether reversed or not.
	   /// </summary>
	   private static float rotationForDirection(Direction dir, bool isReversed) {

	      float rotation = 0f;

	      switch (dir) {
	         case Direction.LEFT:
	            rotation = MathHelper.PiOver2;
	            break;

	         case Direction.DOWN:
	            rotation = MathHelper.Pi;
	            break;

	         case Direction.RIGHT:
	            rotation = MathHelper.Pi + MathHelper.PiOver2;
	            break;

	         case Direction.NONE:
	            return 0f;
	      }

	      if (isReversed) {
	         rotation = rotation + MathHelper.Pi;
	      }
	      return rotation;
	   }

	   /// <summary>
	   /// With NONE, or with no avatar yet, the previous rotation is kept.
	   /// </summary>
	   public static void setAvatarForDirection(Direction dir, bool isReversed) {
	      if (currentAvatar != null) {
	         if (dir != Direction.NONE) {
	            avatarRotation = rotationForDirection(dir, isReversed);
	            currentAvatar.setWorld(Matrix.CreateRotationY(avatarRotation));
	         }
	      }
	   }

	   private static void startAvatarRunning() {
	      if (currentAvatar == null) {
            return;
	      }
	      currentAvatar.setAnimation(CustomAnimationsList.getRunCycle());
	      currentAvatar.setFacialExpression(null); 
	   }

	   /// <summary>
	   /// Faces the avatar down with the Celebrate preset, and moves to GAME_DONE, which both
	   /// isTurnEnded and isGameFinished report.
	   /// </summary>
	   public static void setGameFinished() {
	      if (currentAvatar != null) {
	         setAvatarForDirection(Direction.DOWN, false);
	         currentAvatar.setFacialExpression(null);
	         currentAvatar.setAnimation(new AvatarAnimation(AvatarAnimationPreset.Celebrate));
	      }

	      animationFrame = 0;
	      currentState = State.GAME_DONE;
	   }

	   /// <summary>
	   /// Snaps the last PLAYER object on the map to the current camera position; it does nothing
	   /// if the map has none.
	   /// </summary>
	   public static void doUpdateAvatarObject() {
	      Avatar avatarObject = (Avatar)map.getLastObjectOfType(WorldMapObjectType.PLAYER);
	      if (avatarObject == null) {
            return;
	      }
	      avatarObject.updateFromCameraPt();
	   }

	   /// <summary>
	   /// The spin in WARP_START starts from the facing of the last move. Only LOCAL and CPU
	   /// players choose the partner and broadcast it; other players wait in WARP_WAIT_FOR_DATA for
	   /// the WARP message.
	   /// </summary>
	   public static void startWarp() {
	      IPlayerData thisPlayer = BoardGameLogic.getCurrentPlayer();
	      if (thisPlayer == null) {
	          return;
	      }
	      warper1 = thisPlayer.getID();
	      avatarRotation = rotationForDirection(moveDirection, isReversed);

	      currentState = State.WARP_START;
	      warpDataSet = false;
	      animationFrame = 0;
          DiceRoll.setCanRubberBand(false);

	      MusicHandler.playSoundEffect("warp");

	      switch (thisPlayer.getPlayerType()){
	         case PlayerType.LOCAL: 
	         case PlayerType.CPU:	
	            // Draws random players until the ID differs from warper1, so the list must hold at
	            // least one other player.
	            do {
	               IPlayerData randomPlayer = PlayersData.players[StaticUtilities.getRNG().Next(PlayersData.players.Count)];
	               warper2 = randomPlayer.getID();
	            }
	            while (warper2 == warper1);

	          	// Sends the message ID and then both IDs in this order; receivers read them as
	          	// playerOne and playerTwo.
	          	OnlineMessageManager.writeMessageID(NetworkMessageID.WARP);
	            OnlineMessageManager.writeData(warper1);
	            OnlineMessageManager.writeData(warper2);
	            OnlineMessageManager.sendDataOverNetwork(true);       
	            warpDataSet = true;

	            break;
	      }
	   }
	}

}
