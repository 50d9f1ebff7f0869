/*
 * Provides a vertical text menu that subclasses fill with id/label pairs and react to through the
 * four abstract hooks. moveOnHere shows it: it takes player 0's controller, highlights the first
 * item and grows a background box before going INTERACTIVE, where Update handles up, down, A and
 * B/Back. After a selection, or a back that onGoBack accepts, the menu sets itself OFFSCREEN and
 * Update and Draw do nothing until it is shown again. The background height and its growth step
 * are static, so all instances share them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.Misc;
using AvatarParty.Game;

namespace AvatarParty
{
    public abstract class MenuObject
    {
        private const int bgContractFrames = 12;
        /// <summary>
        /// Vertical pitch of items in pixels, used for text and arrow placement and for the
        /// background's final height.
        /// </summary>
        private const int menuItemSpacing = 35;

        //Labels to select
        protected struct MenuItemData
        {
            public string ID;
            public string label;

            public MenuItemData(string id, string label)
            {
                ID = id;
                this.label = label;
            }
        }

        protected enum State
        {
            OFFSCREEN,
            INTERACTIVE,
            SELECTED_ANIM,
            MOVE_AWAY_SELECTED,
            MOVE_AWAY_BACK,
            MOVE_ON_SELECTED,
            MOVE_ON_BACK
        }
        /// <summary>
        /// Update acts only on INTERACTIVE and MOVE_ON_SELECTED; OFFSCREEN stops both Update and
        /// Draw.
        /// </summary>
        protected State currentMenuState;

        private Point originalTopLeftPt;        //Remember original topLeftPt for whenever menu is moved off screen

        private Point topLeftPt;
        private int width;

        private int animationFrame;
        
        private float menuAlpha;

        private List<MenuItemData> labels;
        /// <summary>
        /// Index into labels of the highlighted item; 0 after moveOnHere.
        /// </summary>
        protected int selectedIndex;

        protected ButtonHandler buttonHandler;   //Whatever controller is relevant to this menu

        /// <summary>
        /// Static, so shared by every menu and reset by whichever one calls moveOnHere.
        /// </summary>
        private static float animationBottomY;
        private static float animationBottomYDelta;

        private static Color textColour = Color.White;
        private static Color selectedColour = new Color(255, 255, 140);

        /* Interface */
        //Any item added must have a unique ID
        protected void addLabel(String id, String label)
        {
            labels.Add(new MenuItemData(id, label));
        }

        protected void addLabel(String id, String label, int index)
        {
            // index must lie from 0 to the current count; later items shift down one place.
            labels.Insert(index, new MenuItemData(id, label));
        }

        /// <summary>
        /// Removes only the first item with that id and does nothing if none matches.
        /// </summary>
        protected void removeLabel(String id)
        {
            for (int i = 0; i < labels.Count; i++)
                if (labels[i].ID == id)
                {
                    labels.RemoveAt(i);
                    return;
                }
        }

        protected void removeAllLabels()
        {
            labels.Clear();
        }

        protected void changeLabel(string oldId, string newId, string newLabel)
        {
            for (int i = 0; i < labels.Count; i++)
                if (labels[i].ID == oldId)
                {
                    MenuItemData data = labels[i];
                    data.ID = newId;
                    data.label = newLabel;
                    // MenuItemData is a struct, so the edited copy has to be stored back.
                    labels[i] = data;
                    return;
                }
        }

        //Return the ID of the currently selected option
        public String getSelected()
        {
            return labels[selectedIndex].ID;
        }

        public String itemIDAt(int index)
        {
            return labels[index].ID;
        }

        protected abstract void onSelection(String selectedId);

        protected abstract bool onGoBack();

        protected abstract void onDisplay();
        protected abstract void onHoverChange(String selectedId);

        /* Mechanics */
        public MenuObject(Point topLeftPt, int width)
        {
            this.topLeftPt = originalTopLeftPt = topLeftPt;
            this.width = width;

            this.labels = new List<MenuItemData>();
            animationFrame = 0;
            currentMenuState = State.OFFSCREEN;

            menuAlpha = 1;
        }

        public virtual void Update()
        {
            if (currentMenuState == State.OFFSCREEN)
                return;

            animationFrame++;

            switch (currentMenuState)
            {
                // Checks run in the order down, up, A, B/Back, so at most one is handled per
                // update.
                case State.INTERACTIVE:
                    //If down, select the next object
                    if (buttonHandler.getIsDownPressed())
                    {
                        // Down wraps from the last item to the first; with an empty list the
                        // modulo would divide by zero, so menus need at least one label here and
                        // in moveOnHere.
                        selectedIndex = (selectedIndex + 1) % labels.Count;
                        onHoverChange(labels[selectedIndex].ID);
                    }
                    else if (buttonHandler.getIsUpPressed())
                    {
                        //If up, select the previous object
                        selectedIndex--;
                        if (selectedIndex < 0)
                            selectedIndex = labels.Count - 1;
                        onHoverChange(labels[selectedIndex].ID);
                    }
                    else if (buttonHandler.getIsAPressed())
                    {
                        // onSelection runs before the menu is hidden, so a hook that shows this
                        // same menu again would be overridden by the next line.
                        onSelection(labels[selectedIndex].ID);
                        currentMenuState = State.OFFSCREEN;
                    }
                    else if (buttonHandler.getIsBOrBackPressed() && onGoBack())
                        currentMenuState = State.OFFSCREEN;

                    break;

                case State.MOVE_ON_SELECTED:
                    animationBottomY += animationBottomYDelta;
                    // Grows 7 pixels per update until past 35 per item plus 15; with four items
                    // that is 161 > 155 after 23 updates.
                    if (animationBottomY > labels.Count * menuItemSpacing + 15)
                        currentMenuState = State.INTERACTIVE;

                    break;
            }
        }

        public void goBackHere()
        {
            moveOnHere();
        }

        public void moveOnHere()
        {
            // Input comes from whatever controller is in player slot 0 when the menu is shown.
            buttonHandler = ControllerHandler.players[0];

            selectedIndex = 0;
            animationBottomY = 0f;
            animationBottomYDelta = 7f;
            menuAlpha = 1f;
            currentMenuState = State.MOVE_ON_SELECTED;

            onDisplay();
            // Reads labels[0], so the list must not be empty.
            onHoverChange(labels[selectedIndex].ID);
        }

        /* Set menu draw requirements */
        public virtual void Draw(SpriteBatch sb)
        {
            if (currentMenuState == State.OFFSCREEN)
                return;


            // Background height follows animationBottomY, so it grows during the roll-out and then
            // stays at its final size.
            Rectangle backgroundRect = new Rectangle(topLeftPt.X, topLeftPt.Y, width, (int)animationBottomY);
            UITextBox.Draw(sb, backgroundRect, new Color(30, 30, 180));

            // Labels and arrow are held back until the background has finished growing.
            if (currentMenuState == State.MOVE_ON_SELECTED)
                return;

            //Iterate through label names, printing each one
            for (int i = 0; i < labels.Count; i++)
            {
                Color col = (i == selectedIndex) ? selectedColour : textColour;
                // Text starts 70 pixels in and 10 down, one row per 35 pixels; the arrow below
                // uses the same pitch and wobbles 7 pixels sideways.
                sb.DrawString(FontHandler.smallText, labels[i].label, new Vector2(topLeftPt.X + 70, topLeftPt.Y + 10 + i * menuItemSpacing), col * menuAlpha);
            }


            //Draw pointer pretty
            sb.Draw(  WorldSpriteHashtable.GetSprite("selectarrow")
                    , new Rectangle((int)(topLeftPt.X + 25 + Math.Sin(animationFrame / 10f) * 7), topLeftPt.Y + 14 + selectedIndex * menuItemSpacing, 20, 20)
                    , selectedColour * menuAlpha);
        }
    }
}
