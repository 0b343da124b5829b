/*
 * Drives the writing screen: a text canvas above a grid of keyboard layouts, split by a configured
 * percentage. Key presses from ModeWriteMain.OnKeyEvent or KeyboardActionDefault reach
 * KeyboardAction. KeyboardAction edits the shared RichTextBoxWork items and cursor marks, then
 * redraws the canvas. Touches on the canvas place the cursor and drag it row by row; a held touch
 * runs a 200 ms timer that selects a word, a sentence or a span to the text end as the configured
 * times pass. With an external control device, ExtControl moves a green highlight across the
 * visible layout's cells using posKeyX and posKeyY, and InHit passes the highlighted key to
 * ModeWriteMain.KeyHit.
 */
using MujDruhyHlas;
using SharpHook;
using System.Text;
using XUtils.ControlsExt.RichTextBox;
using static AppThis.Global.GlobalConsts;
using static AppThis.ModeWrite.ModeWriteConsts;

namespace AppThis.ModeWrite
{
    public partial class ModeWriteContent : ContentView
    {
        /// <summary>
        /// Gesture state of the current canvas touch. Wait follows touch-down, Move follows once a
        /// vertical drag has stepped the cursor, and Select follows once the hold timer has
        /// selected a word. Drags are handled only in Wait and Move, and touch-up returns to None.
        /// </summary>
        enum EnTouchType
        {
            None,
            Wait,
            Select,
            Move
        }

        /// <summary>
        /// One-shot shift. It is toggled by the Shift key and cleared after one typed character or
        /// a Home/End jump. Each change is mirrored into mainPage.ShiftActive.
        /// </summary>
        bool shiftYes = false;
        /// <summary>
        /// Moment the hold timer last started; each tick compares the elapsed seconds against the
        /// selection thresholds.
        /// </summary>
        DateTime timeStart = DateTime.Now;
        /// <summary>
        /// Created on the first TimerStart and reused afterwards.
        /// </summary>
        IDispatcherTimer? timerTouch;
        /// <summary>
        /// Set when the selection has been stretched to the text end, so the next tick stops the
        /// timer instead of selecting again.
        /// </summary>
        bool timeMax = false;
        EnTouchType touchType = EnTouchType.None;
        /// <summary>
        /// Column and row of the key highlighted for external-device control, counted in cells of
        /// the visible layout grid.
        /// </summary>
        int posKeyX = 0;
        int posKeyY = 0;
        /// <summary>
        /// Reference point for drags. It moves to the latest point after each row step, so the next
        /// step needs another full row of travel.
        /// </summary>
        PointF firstPoint = new(0, 0);
        public ModeWriteContent()
        {
            InitializeComponent();
            // Keys reported by ModeWriteMain go through the same handler as on-screen keys, with
            // no colour override.
            ModeWriteMain.OnKeyEvent = async (key) =>
            {
                await KeyboardAction(key, null);
            };
        }

        public async Task Init()
        {
            // The split is a percentage applied to star rows; for example, WritePartsUpDown 40
            // gives 40* to the text row and 60* to the keyboard row.
            gWriteMain.RowDefinitions[0].Height = new(Global.GlobalSetup.Data.WritePartsUpDown, GridUnitType.Star);
            gWriteMain.RowDefinitions[1].Height = new(100 - Global.GlobalSetup.Data.WritePartsUpDown, GridUnitType.Star);

            // Layouts are built into gWriteKeys before the All flag is added to ReDrawType, so the
            // following redraw covers the new layout.
            await ModeWriteMain.Init(gWriteKeys);
            RichTextBoxDraw.ReDrawType |= RichTextBoxDraw.EnReDrawType.All;
            gvWriteText.Invalidate();
            ModeWriteMain.reload = false;
            gvWriteKbdsOver.IsVisible = Global.GlobalSetup.Data.WriteAndroidKbdOver;
        }

        public void Focus(bool select)
        {
            // Keyboard focus only matters when an external control device is configured; otherwise
            // the call does nothing.
            if (Global.GlobalSetup.Data.ExtControlType.HasFlag(EnExtControlType._ExtDev))
            {
                try
                {
                    // Any failure here is swallowed by the empty catch, including a null g when no
                    // layout is visible.
                    var g = gWriteKeys.Children.FirstOrDefault(item => ((Grid)item).IsVisible) as Grid;
                    Select(g, select);
                    // Selecting marks the first key green, so the tracked cell restarts at 0,0.
                    if (select)
                        posKeyX = posKeyY = 0;
                }
                catch { }
            }
        }

        private void TimerStart()
        {
            if (timerTouch == null)
            {
                // The tick handler is attached once, together with the timer, so repeated starts
                // never add more handlers.
                timerTouch = Dispatcher.CreateTimer();
                timerTouch.Interval = TimeSpan.FromMilliseconds(200);
                timerTouch.Tick += (s, e) =>
                {
                    // In Move the timer is stopped, but the rest of this tick still runs.
                    if (touchType == EnTouchType.Move)
                        timerTouch.Stop();
                    // timeMax is set by the to-end selection, so the tick after it only stops the
                    // timer.
                    if (timeMax)
                    {
                        timerTouch.Stop();
                        timeMax = false;
                        return;
                    }

                    // Thresholds are in seconds, and 0 disables a step. They are checked to-end
                    // first, then sentence, then word, and the first one exceeded wins. With word
                    // 1, sentence 2 and end 3, a 2.4 s hold selects the sentence, and at 3.2 s the
                    // span runs from the sentence start to the text end.
                    if (Global.GlobalSetup.Data.WriteTimeSelectToEnd > 0)
                        if ((DateTime.Now - timeStart).TotalSeconds > Global.GlobalSetup.Data.WriteTimeSelectToEnd)
                        {
                            // The cursor item is the one whose Cursor mark is not None; the
                            // selection is measured outward from it.
                            int cursorIndex = RichTextBoxWork.Items.FindIndex(a => a.Cursor != RTBItemText.EnCursor.None);
                            int startIndex = RichTextBoxWork.GetIndex(cursorIndex, RichTextBoxWork.EnDir.Prev, RichTextBoxWork.EnTextPart.Sentence);
                            int endIndex = RichTextBoxWork.GetIndex(cursorIndex, RichTextBoxWork.EnDir.Post, RichTextBoxWork.EnTextPart.All);
                            RichTextBoxWork.SelectFromTo(startIndex, endIndex);
                            gvWriteText.Invalidate();
                            timeMax = true;
                            return;
                        }
                    if (Global.GlobalSetup.Data.WriteTimeSelectSents > 0)
                        if ((DateTime.Now - timeStart).TotalSeconds > Global.GlobalSetup.Data.WriteTimeSelectSents)
                        {
                            int cursorIndex = RichTextBoxWork.Items.FindIndex(a => a.Cursor != RTBItemText.EnCursor.None);
                            int startIndex = RichTextBoxWork.GetIndex(cursorIndex, RichTextBoxWork.EnDir.Prev, RichTextBoxWork.EnTextPart.Sentence);
                            int endIndex = RichTextBoxWork.GetIndex(cursorIndex, RichTextBoxWork.EnDir.Post, RichTextBoxWork.EnTextPart.Sentence);
                            RichTextBoxWork.SelectFromTo(startIndex, endIndex);
                            gvWriteText.Invalidate();
                            return;
                        }
                    if (Global.GlobalSetup.Data.WriteTimeSelectWord > 0)
                        if ((DateTime.Now - timeStart).TotalSeconds > Global.GlobalSetup.Data.WriteTimeSelectWord)
                        {
                            // Word selection switches the gesture to Select, which makes
                            // OnDragInteraction ignore further movement.
                            touchType = EnTouchType.Select;
                            int cursorIndex = RichTextBoxWork.Items.FindIndex(a => a.Cursor != RTBItemText.EnCursor.None);
                            int startIndex = RichTextBoxWork.GetIndex(cursorIndex, RichTextBoxWork.EnDir.Prev, RichTextBoxWork.EnTextPart.Word);
                            int endIndex = RichTextBoxWork.GetIndex(cursorIndex, RichTextBoxWork.EnDir.Post, RichTextBoxWork.EnTextPart.Word);
                            RichTextBoxWork.SelectFromTo(startIndex, endIndex);
                            gvWriteText.Invalidate();
                        }
                };
            }
            // A running timer keeps its start time, so a second call does not restart the hold
            // count.
            if (!timerTouch.IsRunning)
            {
                timeStart = DateTime.Now;
                timeMax = false;
                timerTouch.Start();
            }
        }
        private void TimerStop()
        {
            // Relies on TimerStart having created timerTouch.
            if (timerTouch.IsRunning)
                timerTouch.Stop();
        }


        void OnStartInteraction(object sender, TouchEventArgs e)
        {
            // Touch-down clears any selection, puts the cursor at the touched point and starts the
            // hold timer that may then select text.
            touchType = EnTouchType.Wait;
            // With no touches, FirstOrDefault yields the point 0,0.
            firstPoint = e.Touches.FirstOrDefault();

            RichTextBoxWork.UnSelectAll();
            ((RichTextBoxDraw)gvWriteText.Drawable).SetCursorFromPoint(firstPoint.X, firstPoint.Y);
            gvWriteText.Invalidate();

            TimerStart();
        }
        void OnDragInteraction(object sender, TouchEventArgs e)
        {
            if (touchType == EnTouchType.Wait || touchType == EnTouchType.Move)
            {
                var point = e.Touches.FirstOrDefault();

                // A step happens only when vertical travel exceeds one row height, which is
                // vyskaRadku plus WriteTextRowAddSpace. With 30 and 5, moving 40 px steps once,
                // while moving exactly 35 does not.
                if (Math.Abs(point.Y - firstPoint.Y) > RichTextBoxDraw.vyskaRadku + Global.GlobalSetup.Data.WriteTextRowAddSpace)
                {
                    touchType = EnTouchType.Move;
                    // A drag step cancels the hold timer, so no selection grows during the move.
                    TimerStop();
                    // Dragging down moves the cursor one row up, and dragging up moves it one row
                    // down. The new row is probed from the cursor's own position, not the
                    // finger's.
                    if (point.Y - firstPoint.Y > 0)
                    {
                        var cursor = ((RichTextBoxDraw)gvWriteText.Drawable).GetCursorPos();
                        ((RichTextBoxDraw)gvWriteText.Drawable).SetCursorFromPoint(cursor.x, cursor.y - (RichTextBoxDraw.vyskaRadku + Global.GlobalSetup.Data.WriteTextRowAddSpace));
                    }
                    else
                    {
                        var cursor = ((RichTextBoxDraw)gvWriteText.Drawable).GetCursorPos();
                        ((RichTextBoxDraw)gvWriteText.Drawable).SetCursorFromPoint(cursor.x, cursor.y + (RichTextBoxDraw.vyskaRadku + Global.GlobalSetup.Data.WriteTextRowAddSpace));
                    }

                    firstPoint = point;
                    gvWriteText.Invalidate();
                }
            }
        }
        void OnEndInteraction(object sender, TouchEventArgs e)
        {
            // Touch-up ends the gesture and stops the hold timer; any selection made so far stays.
            touchType = EnTouchType.None;
            TimerStop();
        }
        /// <summary>
        /// Reuses the single keyDefault instance, so each call overwrites the action, text and
        /// colour set by the previous call.
        /// </summary>
        public async Task KeyboardActionDefault(EnKbdAction action, string textOut = null, Color colorOut = null)
        {
            keyDefault.Action.KeyAction = action;
            keyDefault.Action.TextOut = textOut;
            // KeyboardAction is called with no override, so this colour, or the configured one
            // when null, is what the typed text gets.
            keyDefault.Action.TextColor = colorOut ?? Global.GlobalSetup.Data.WriteTextColor.Color;

            await KeyboardAction(keyDefault);
        }
        /// <summary>
        /// Action is created up front so KeyboardActionDefault can assign into it directly.
        /// </summary>
        KeyboardGridKey keyDefault = new KeyboardGridKey() { Action = new() };
        public async Task KeyboardAction(KeyboardGridKey key, Color colorOut = null)
        {
            // With WriteTextColorDefault on, every typed character gets the configured colour,
            // whatever colour the caller or the key supplies.
            if (Global.GlobalSetup.Data.WriteTextColorDefault)
                colorOut = Global.GlobalSetup.Data.WriteTextColor.Color;

            switch (key.Action.KeyAction)
            {
                case EnKbdAction.Shift:
                    // Shift flips on each press, so a second press cancels it.
                    shiftYes = !shiftYes;
                    Global.GlobalStatic.mainPage.ShiftActive = shiftYes;
                    break;
                case EnKbdAction.Text:
                    // Shift upper-cases the whole key text and is then cleared, so it affects one
                    // key press only. Colour precedence is colorOut first, then the key's own
                    // TextColor.
                    RichTextBoxWork.Action(RichTextBoxWork.EnAction.AddText, shiftYes ? key.Action.TextOut.ToUpper() : key.Action.TextOut, (colorOut ?? key.Action.TextColor));
                    shiftYes = false;
                    Global.GlobalStatic.mainPage.ShiftActive = shiftYes;
                    break;

                case EnKbdAction.CursorBack:
                    // While shift is active, CursorBack does nothing and leaves shift set.
                    if (!shiftYes)
                        RichTextBoxWork.Action(RichTextBoxWork.EnAction.CursorLeft);
                    break;
                case EnKbdAction.CursorNext:
                    RichTextBoxWork.Action(RichTextBoxWork.EnAction.CursorRight);
                    break;
                case EnKbdAction.CursorHome:
                case EnKbdAction.CursorUp:
                    // Up without shift moves one row up by probing a point one row height above
                    // the cursor. Home, or Up with shift, jumps to the text start and clears
                    // shift.
                    if (!shiftYes && key.Action.KeyAction == EnKbdAction.CursorUp)
                    {
                        var cursor = ((RichTextBoxDraw)gvWriteText.Drawable).GetCursorPos();
                        ((RichTextBoxDraw)gvWriteText.Drawable).SetCursorFromPoint(cursor.x, cursor.y - (RichTextBoxDraw.vyskaRadku + Global.GlobalSetup.Data.WriteTextRowAddSpace));
                    }
                    else
                    {
                        if (RichTextBoxWork.Items.Count > 0)
                        {
                            // The old cursor mark is cleared before Prev is put on item 0, so the
                            // mark moves to before the first character instead of being copied.
                            int i = RichTextBoxWork.Items.FindIndex(a => a.Cursor != RTBItemText.EnCursor.None);
                            RichTextBoxWork.Items[i].Cursor = RTBItemText.EnCursor.None;
                            RichTextBoxWork.Items[0].Cursor = RTBItemText.EnCursor.Prev;
                        }
                        shiftYes = false;
                        Global.GlobalStatic.mainPage.ShiftActive = shiftYes;
                    }
                    break;
                case EnKbdAction.CursorEnd:
                case EnKbdAction.CursorDown:
                    // Mirrors the Home/Up case: Down without shift moves one row down, while End
                    // or shifted Down puts a Post mark on the last item, after the final
                    // character.
                    if (!shiftYes && key.Action.KeyAction == EnKbdAction.CursorDown)
                    {
                        var cursor = ((RichTextBoxDraw)gvWriteText.Drawable).GetCursorPos();
                        ((RichTextBoxDraw)gvWriteText.Drawable).SetCursorFromPoint(cursor.x, cursor.y + (RichTextBoxDraw.vyskaRadku + Global.GlobalSetup.Data.WriteTextRowAddSpace));
                    }
                    else
                    {
                        if (RichTextBoxWork.Items.Count > 0)
                        {
                            int i = RichTextBoxWork.Items.FindIndex(a => a.Cursor != RTBItemText.EnCursor.None);
                            RichTextBoxWork.Items[i].Cursor = RTBItemText.EnCursor.None;
                            RichTextBoxWork.Items[RichTextBoxWork.Items.Count - 1].Cursor = RTBItemText.EnCursor.Post;
                        }
                        shiftYes = false;
                        Global.GlobalStatic.mainPage.ShiftActive = shiftYes;
                    }
                    break;

                case EnKbdAction.ClearLast:
                    RichTextBoxWork.Action(RichTextBoxWork.EnAction.BackSpace);
                    break;
                case EnKbdAction.ClearAll:
                    RichTextBoxWork.Action(RichTextBoxWork.EnAction.ClearAll);
                    break;

                case EnKbdAction.Speek:
                    {
                        // The text is read with true first and with false only when that gives
                        // blank text; nothing is spoken when both are blank.
                        var s = RichTextBoxWork.GetAsSimpleText(true);
                        if (string.IsNullOrWhiteSpace(s))
                            s = RichTextBoxWork.GetAsSimpleText(false);
                        if (!string.IsNullOrWhiteSpace(s))
                        {
                            await Global.GlobalStatic.mainPage.HeaderActTextOrSpeak(MainPage.EnHeaderActionType.Speak, "Zastavit čtení", s);

                            // The selection is dropped once the speak call returns.
                            RichTextBoxWork.UnSelectAll();
                        }

                    }
                    break;
                case EnKbdAction.ClipBoard:
                    {
                        // Uses the same text choice as Speek, but the selection is kept after
                        // copying.
                        var s = RichTextBoxWork.GetAsSimpleText(true);
                        if (string.IsNullOrWhiteSpace(s))
                            s = RichTextBoxWork.GetAsSimpleText(false);
                        if (!string.IsNullOrWhiteSpace(s))
                        {
                            await Clipboard.Default.SetTextAsync(s);
                        };
                    }

                    break;
                case EnKbdAction.Abbreviation:
                    {
                        StringBuilder abbreviation = new();
                        // Expands an abbreviation typed just before the cursor. The run of letters
                        // and digits ending there is upper-cased and looked up through
                        // ModeWriteMain.GetZkratka.
                        int loadIndex = RichTextBoxWork.Items.FindIndex(a => a.Cursor != RTBItemText.EnCursor.None);
                        if (loadIndex >= 0)
                        {
                            // A Prev mark puts the cursor before this item, so step back to the
                            // character before the cursor.
                            if (RichTextBoxWork.Items[loadIndex].Cursor == RTBItemText.EnCursor.Prev)
                                loadIndex--;

                            // When the character before the cursor is item 0, nothing is expanded.
                            if (loadIndex != 0)
                            {
                                int del = 0;
                                // Walks left over letters and digits, judging each item by its
                                // first character and counting them in del. At the first other
                                // character, loadIndex steps forward onto the run's start. For
                                // items "a xyz" with the cursor after z, the walk takes z, y and
                                // x, stops at the space, and leaves loadIndex 2, del 3 and the
                                // text "xyz".
                                while (loadIndex >= 0)
                                {
                                    var ch = RichTextBoxWork.Items[loadIndex].Text[0];
                                    if (char.IsLetterOrDigit(ch))
                                    {
                                        abbreviation.Insert(0, ch);
                                        loadIndex--;
                                        del++;
                                    }
                                    else
                                    {
                                        loadIndex++;
                                        break;
                                    }
                                }
                                // Running off the start leaves loadIndex at -1, so in that case
                                // the run begins at item 0.
                                if (loadIndex < 0)
                                    loadIndex = 0;


                                if (abbreviation.Length > 0)
                                {
                                    // A null result means no expansion is known, and the text is
                                    // left as it is.
                                    var abbreviationText = ModeWriteMain.GetZkratka(abbreviation.ToString().ToUpper());
                                    if (abbreviationText != null)
                                    {
                                        // Removing at the same index del times deletes the whole
                                        // run, since later items shift down after each removal.
                                        while (--del >= 0)
                                            RichTextBoxWork.Items.RemoveAt(loadIndex);
                                        foreach (var ch in abbreviationText)
                                        {
                                            // Each inserted character takes the colour of the
                                            // layout key that types it, or black when no key does.
                                            // Characters with no measured width yet are queued in
                                            // charsNew.
                                            var keyOfChar = ModeWriteMain.FindKeyboardKey(ch.ToString());
                                            var rtb = RichTextBoxWork.CreateRTBItem(ch.ToString(), keyOfChar == null ? Colors.Black : keyOfChar.Action.TextColor);
                                            if (!RichTextBoxDraw.charsWidth.ContainsKey(rtb.Text))
                                                RichTextBoxDraw.charsNew.Add(rtb);
                                            RichTextBoxWork.Items.Insert(loadIndex++, rtb);
                                        }
                                        // The cursor ends after the last inserted character, and
                                        // only there.
                                        RichTextBoxWork.SetCursor(loadIndex);
                                        RichTextBoxDraw.ReDrawType |= RichTextBoxDraw.EnReDrawType.Format;
                                    }


                                }
                            }

                        }
                    }
                    break;
            }

            // Every action ends with a canvas redraw, including actions that changed nothing.
            gvWriteText.Invalidate();
        }

        /// <summary>
        /// Lets other parts request a redraw of the text canvas.
        /// </summary>
        public void Invalidate()
        {
            gvWriteText.Invalidate();
        }

        #region Keyboard layout canvas control
        #region KeyboardFunctions
        /// <summary>
        /// Finds the key whose Grid column and row are exactly x and y, casting every child to
        /// Border. A cell covered only by a wider key that starts further left gives null, which is
        /// why the navigation code searches leftward.
        /// </summary>
        Border GetKeyFromActiveLayout(Grid g, int x, int y)
        {
            return (from child in g.Children
                    where Grid.GetColumn((Border)child) == x
                       && Grid.GetRow((Border)child) == y
                    select (Border)child).FirstOrDefault();
        }
        #endregion

        void CanvasKbdOverOnStartInteraction(object? sender, TouchEventArgs e)
        {
            var firstPoint = e.Touches.FirstOrDefault();
            // Overlay touches are matched against the Frame of each key in the visible layout. The
            // first key whose frame holds the point goes to KeyHit, and a touch outside all keys
            // does nothing.
            Border b = (from child in ((Grid)gWriteKeys.Children.FirstOrDefault(item => ((Grid)item).IsVisible)).Children
                        where child.Frame.Contains((Point)firstPoint)
                        select (Border)child).FirstOrDefault();
            if (b != null)
                ModeWriteMain.KeyHit(b);
        }
        void CanvasKbdOverOnEndInteraction(object? sender, TouchEventArgs e)
        {
        }
        #endregion


        #region External Key control
        /// <summary>
        /// Resets every key of the layout to the normal black stroke of width 2. Green at width 5
        /// marks the focused key, here and in ExtControl.
        /// </summary>
        void Select(Grid? g, bool firstKey = true)
        {
            Border b = null;
            bool firstSetterYes = false;
            // The loops run over rows (i) and columns (j); the column is passed first.
            for (int i = 0; i < g.RowDefinitions.Count; i++)
            {
                for (int j = 0; j < g.ColumnDefinitions.Count; j++)
                {
                    b = GetKeyFromActiveLayout(g, j, i);
                    if (b != null)
                    {
                        b.Stroke = Brush.Black;
                        b.StrokeThickness = 2;
                    }
                    // With firstKey set, only the first key met in the row-by-row scan gets the
                    // focus stroke; firstSetterYes keeps later keys from taking it.
                    if (firstKey && !firstSetterYes && b != null)
                    {
                        b.Stroke = Brush.Green;
                        b.StrokeThickness = 5;
                        i = j = 0;
                        firstSetterYes = true;
                    }
                }
            }
        }
        /// <summary>
        /// Moves the focus highlight one step in the visible layout or presses the focused key.
        /// posKeyX and posKeyY move first, and the highlight follows only when a key is found
        /// there. Returns true only for InHome and InEsc.
        /// </summary>
        public async Task<bool> ExtControl(EnExtControl extAct)
        {
            Grid? g;
            try
            {
                // No visible layout, or a child that is not a Grid, gives false with nothing
                // changed.
                g = gWriteKeys.Children.FirstOrDefault(item => ((Grid)item).IsVisible) as Grid;
            }
            catch
            {
                return false;
            }
            if (g == null)
                return false;

            Border find_item = null;
            int posKeyXstore = posKeyX;
            int posKeyYstore = posKeyY;
            bool moveDown = false;
            switch (extAct)
            {
                // Steps left until a key starts in the column, checking down to column 0. From
                // column 3 with a two-wide key at column 1, column 2 is empty and column 1 is
                // taken.
                case EnExtControl.InLeft:
                    do
                    {
                        posKeyX--;
                        find_item = GetKeyFromActiveLayout(g, posKeyX, posKeyY);
                        if (find_item != null)
                            break;
                    } while (posKeyX > 0);
                    break;
                case EnExtControl.InUp:
                    do
                    {
                        posKeyY--;
                        find_item = GetKeyFromActiveLayout(g, posKeyX, posKeyY);
                        // With no key starting in this cell, a key starting i columns left counts
                        // only if its span is exactly i+1, so it ends on the current column. Focus
                        // then moves to that key's start column; at column 3, a key at column 2
                        // spanning 2 is taken and posKeyX becomes 2.
                        if (find_item == null)
                        {
                            for (int i = 1; i <= posKeyX; i++)
                            {
                                find_item = GetKeyFromActiveLayout(g, posKeyX - i, posKeyY);
                                if (find_item != null)
                                    if (Grid.GetColumnSpan(find_item) == (i + 1))
                                    {
                                        posKeyX -= i;
                                        break;
                                    }
                                find_item = null;
                            }
                        }

                        if (find_item != null)
                            break;
                    } while (posKeyY > 0);

                    break;
                case EnExtControl.InRight:
                case EnExtControl.InNext:
                    do
                    {
                        // Columns are tried up to ColumnDefinitions.Count, one past the last
                        // column.
                        posKeyX++;
                        find_item = GetKeyFromActiveLayout(g, posKeyX, posKeyY);
                    } while (find_item == null && posKeyX < g.ColumnDefinitions.Count);

                    // At the row end with wrap-around on, the old highlight is cleared and the
                    // column goes to 0. The move then continues as a move down, so focus lands on
                    // the next row's first key.
                    if (find_item == null && Global.GlobalSetup.Data.ExtControlType.HasFlag(EnExtControlType._ExtDev) && Global.GlobalSetup.Data.ExtControlUseRound)
                    {
                        var find_old = GetKeyFromActiveLayout(g, posKeyXstore, posKeyYstore);
                        find_old.Stroke = Brush.Black;
                        find_old.StrokeThickness = 2;
                        posKeyX = posKeyXstore = 0;
                        moveDown = true;
                    }
                    break;
                case EnExtControl.InDown:
                    moveDown = true;
                    break;
                case EnExtControl.InHit:
                    // No key stands at the first cell of a layout that leaves it empty.
                    find_item = GetKeyFromActiveLayout(g, posKeyX, posKeyY);
                    // When KeyHit returns true, Focus(true) runs again, marking the first key and
                    // resetting the cell to 0,0.
                    if (find_item != null && ModeWriteMain.KeyHit(find_item))
                    {
                        Focus(true);
                    }
                    return false;
                case EnExtControl.InHome:
                case EnExtControl.InEsc:
                    // Esc and Home clear all highlights without marking a key; the cell position
                    // is kept.
                    Select(g, false);
                    return true;
            }

            // Moving down uses the same leftward span search as InUp, row by row, until a key is
            // found or the rows run out.
            if (moveDown)
            {
                do
                {
                    posKeyY++;
                    find_item = GetKeyFromActiveLayout(g, posKeyX, posKeyY);

                    if (find_item == null)
                    {
                        for (int i = 1; i <= posKeyX; i++)
                        {
                            find_item = GetKeyFromActiveLayout(g, posKeyX - i, posKeyY);
                            if (find_item != null)
                            {
                                if (Grid.GetColumnSpan(find_item) == (i + 1))
                                {
                                    posKeyX -= i;

                                    break;
                                }
                            }
                            find_item = null;
                        }
                    }
                } while (find_item == null && posKeyY < g.RowDefinitions.Count);

                // Past the last row the focus wraps to the top: the first key is marked, and the
                // cell is reset to 0,0, which the restore below keeps.
                if (find_item == null)
                {
                    posKeyX = posKeyXstore = 0;
                    posKeyY = posKeyYstore = 0;
                    Select(g);
                }
            }

            // A found key takes the highlight from the key at the stored cell; otherwise posKeyX
            // and posKeyY return to the stored cell.
            if (find_item != null)
            {
                var find_old = GetKeyFromActiveLayout(g, posKeyXstore, posKeyYstore);
                if (find_old != null)
                {
                    find_old.Stroke = Brush.Black;
                    find_old.StrokeThickness = 2;
                }

                if (find_item != null)
                {
                    find_item.Stroke = Brush.Green;
                    find_item.StrokeThickness = 5;
                }

            }
            else
            {
                posKeyX = posKeyXstore;
                posKeyY = posKeyYstore;
            }

            return false;
        }
        #endregion
    }
}
