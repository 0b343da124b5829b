/*
 * Shows a gesture board on a canvas and turns touches into either panning or spoken gestures. A
 * touch that starts outside every block pans the canvas. A touch that starts on a block records
 * the route of blocks the finger crosses. On release, that route is compared with the keys of
 * gestures and the matching value is spoken. The three touch handlers share action, routeBlocks
 * and pointUchopit, so they rely on the start, move, end order. FindBlock, and the zoom buttons,
 * read or change the offsets, scale and zoom held by the ModeGestsCanvas drawable.
 */
using static AppThis.ModeGestures.ModeGestsMain;

namespace AppThis.ModeGestures;

public partial class ModeGestsContent : ContentView
{
    public enum EnAction
    {
        None, Move, Route
    }
    /// <summary>
    /// Stays None between touches; OnStartInteraction sets it, the move and end handlers act on it,
    /// and OnEndInteraction resets it.
    /// </summary>
    public EnAction action;
    /// <summary>
    /// Ordered blocks crossed during one touch, with no block repeated back to back; compared
    /// element by element with gesture keys.
    /// </summary>
    public List<OneBlock> routeBlocks = new();
    /// <summary>
    /// Point where a pan began; drag offsets are measured from it.
    /// </summary>
    PointF pointUchopit;
    public ModeGestsContent()
	{
		InitializeComponent();

		ibZero.Source = ImageSource.FromFile("icon_zero.png");
		ibPlus.Source = ImageSource.FromFile("icon_plus.png");
        ibMinus.Source = ImageSource.FromFile("icon_minus.png");
	}

    /// <summary>
    /// Empties the overlay, clears the shared mode state, drops the canvas image and redraws.
    /// </summary>
    public void Clear()
    {
        gGestsData.Children.Clear();
        ModeGestsMain.Clear();
        ModeGestsCanvas.image = null;
        gvDraw.Invalidate();
    }


    public async Task Init()
    {
        await ModeGestsMain.Init();
        reload = false;

        // Without data, the overlay shows a red hint instead of building a group.
        if (!ThemeGroupItem.IsData)
        {
            gGestsData.Children.Add(new Label()
            {
                Text = "Nejsou dostupná žádná 'Gesta'!\nPřejdete do nastavení:\n- Použijte výchozí z aplikace\n- Stáhněte potřebné z WWW",
                TextColor = Colors.Red,
                FontSize = Global.GlobalSetup.Data.PictsListFontSize,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });

            gGestsData.BackgroundColor = Colors.Transparent;
            gGestsData.IsVisible = true;
        }

        else
        {
            // Hiding the overlay leaves the canvas, redrawn for the active theme's group, visible.
            CreateGroup(ThemeGroupItem.ThemeValues[ThemeGroupItem.ThemeActive].TargetName);

            gGestsData.IsVisible = false;
            gvDraw.Invalidate();
        }
    }

    public void ShowThemeGroupList(Utils.UtilsThemeGroupItem.EnThemeGroupItems action)
    {
        // Without data the overlay is left untouched.
        if (!ThemeGroupItem.IsData)
            return;


        gGestsData.Children.Clear();

        StackLayout stack = ThemeGroupItem.CreateThemeGroupList(
            action,
            Global.GlobalSetup.Data.SentsListFontSize,
            Global.GlobalSetup.Data.SentsListNumbers,
            (Utils.UtilsThemeGroupItem.EnThemeGroupItems type, int index) =>
            {
                // Only theme selections are acted on; other item types do nothing here.
                if (type == Utils.UtilsThemeGroupItem.EnThemeGroupItems.Theme)
                {
                    ThemeGroupItem.ThemeActive = index;
                    CreateGroup(ThemeGroupItem.ThemeValues[ThemeGroupItem.ThemeActive].TargetName);

                    gGestsData.IsVisible = false;
                    gvDraw.Invalidate();
                }

            });

        gGestsData.Children.Add(new ScrollView() { Content = stack });
        gGestsData.BackgroundColor = Colors.White;
        gGestsData.IsVisible = true;
    }


    private void OnStartInteraction(object sender, TouchEventArgs e)
    {
        // Only the first touch is used.
        var touchPoint = e.Touches.FirstOrDefault();
        var blok = FindBlock(touchPoint);


        // nic se nedeje
        if (blok == null)
        {
            // A touch outside all blocks starts a pan rather than a route.
            pointUchopit = touchPoint;
            action = EnAction.Move;
            return;
        }
     
        action = EnAction.Route;

        // přidáme/otevřeme routu pro zkoumání
        routeBlocks.Clear();
        routeBlocks.Add(blok);
    }

    private void OnMoveInteraction(object sender, TouchEventArgs e)
    {


        if (action == EnAction.None)
            return;

        // posouvaní plátna
        var touchPoint = e.Touches.FirstOrDefault();
        // While dragging, the offset is temporary, e.g. a start at (100,50) and a finger at
        // (130,40) give temp (30,-10).
        if(action == EnAction.Move)
        {
            ((ModeGestsCanvas)gvDraw.Drawable).posunTempX = (int)(touchPoint.X - pointUchopit.X);
            ((ModeGestsCanvas)gvDraw.Drawable).posunTempY = (int)(touchPoint.Y - pointUchopit.Y);
            gvDraw.Invalidate();
        }

        // posouvaní prstem přes bloky
        if (action == EnAction.Route)
        {
            var blok = FindBlock(touchPoint);
            // A block is added only if it differs from the last one, so lingering adds it once,
            // while leaving and returning (A, B, A) adds it again.
            if (blok != null)
                if (routeBlocks[routeBlocks.Count -1] != blok)
                    routeBlocks.Add(blok);
        }
    }

    private void OnEndInteraction(object sender, TouchEventArgs e)
    {
        if (action == EnAction.None)
            return;

        // Commits the drag: manual 20 plus temp 30 gives 50, and temp returns to 0 so the next
        // drag builds on it.
        if (action == EnAction.Move)
        {
            ((ModeGestsCanvas)gvDraw.Drawable).posunManualX = ((ModeGestsCanvas)gvDraw.Drawable).posunManualX + ((ModeGestsCanvas)gvDraw.Drawable).posunTempX;
            ((ModeGestsCanvas)gvDraw.Drawable).posunTempX = 0;

            ((ModeGestsCanvas)gvDraw.Drawable).posunManualY = ((ModeGestsCanvas)gvDraw.Drawable).posunManualY + ((ModeGestsCanvas)gvDraw.Drawable).posunTempY;
            ((ModeGestsCanvas)gvDraw.Drawable).posunTempY = 0;
        }

        // zjisti jestli se trasa su shoduje s nějakým gestem
        if (action == EnAction.Route)
        {
            // A key matches only with the same length and the same blocks in the same order; the
            // first match is spoken and the search stops, and no match says nothing.
            foreach (var item in gestures.Keys)
            {
                if (item.Count == routeBlocks.Count)
                {
                    bool jeOn = true;
                    for (int i = 0; i < item.Count; i++)
                    {
                        if (item[i] != routeBlocks[i])
                        {
                            jeOn = false;
                            break;
                        }
                    }

                    if (jeOn)
                    {
                        XUtils.Others.TextToSpeech.Speech(gestures[item]);
                        break;
                    }
                }
            }
        }

        // Reset after every touch so a stray move event does nothing.
        action = EnAction.None;
        routeBlocks.Clear();
    }

    /// <summary>
    /// Maps each block to screen space as offset + rect * scale * zoom; with posunX 10, X 20, scale
    /// 2 and zoom 1.5 the left edge is 70, and a width of 10 makes the right edge 100. Edges are
    /// excluded, the first hit in blocks order wins, and null means none.
    /// </summary>
    private OneBlock FindBlock(PointF point)
    {
        foreach (var blok in blocks)
        {
            // přepočítá pozice bloku uživateli
            int sloupec = (int)(((ModeGestsCanvas)gvDraw.Drawable).posunX + (blok.Rect.X) * ((ModeGestsCanvas)gvDraw.Drawable).scale * ((ModeGestsCanvas)gvDraw.Drawable).zoom);
            int radek = (int)(((ModeGestsCanvas)gvDraw.Drawable).posunY + (blok.Rect.Y) * ((ModeGestsCanvas)gvDraw.Drawable).scale * ((ModeGestsCanvas)gvDraw.Drawable).zoom);
            int sloupNa = (int)(blok.Rect.Width * ((ModeGestsCanvas)gvDraw.Drawable).scale * ((ModeGestsCanvas)gvDraw.Drawable).zoom);
            int radekNa = (int)(blok.Rect.Height * ((ModeGestsCanvas)gvDraw.Drawable).scale * ((ModeGestsCanvas)gvDraw.Drawable).zoom);

            if (sloupec < point.X && radek < point.Y && point.X < (sloupec + sloupNa) && point.Y < (radek + radekNa))
                return blok;
        }

        return null;
    }

    private void ZoomZeroPlusMinusOnTapped(object sender, TappedEventArgs e)
    {
        ImageButton button = (ImageButton)sender;
        // The button's ClassId picks the action.
        switch (button.ClassId)
        {
            // Restores zoom 1 and removes the manual pan.
            case "Zero":
                ((ModeGestsCanvas)gvDraw.Drawable).zoom = 1;
                ((ModeGestsCanvas)gvDraw.Drawable).posunManualX = ((ModeGestsCanvas)gvDraw.Drawable).posunManualY = 0;
                break;

            case "Plus":
                ((ModeGestsCanvas)gvDraw.Drawable).zoom += 0.25F;
                break;

            case "Minus":
                // Zoom never drops below 1 here: from 1.25 it goes to 1.0, and a further press
                // only resets the manual pan.
                if (((ModeGestsCanvas)gvDraw.Drawable).zoom <= 1)
                    ((ModeGestsCanvas)gvDraw.Drawable).posunManualX = ((ModeGestsCanvas)gvDraw.Drawable).posunManualY = 0;
                else
                    ((ModeGestsCanvas)gvDraw.Drawable).zoom -= 0.25F;
                break;
        }

        gvDraw.Invalidate();
    }
}
