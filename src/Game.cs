/*
 * Runs one level of a pair-connecting grid puzzle: Start builds a FieldSize by FieldSize grid of
 * cell prefabs, reads the level's numbers from a text resource into GameFieldSolution, and
 * precomputes full solutions by combining each start point's candidate paths. Most state is held
 * in static fields, so values such as Level and Diff outlive the scene reload that begins each
 * level, which is why Start resets the lists before building anything. Drawn routes live in Paths,
 * are drawn cell by cell through ActivateCell, and are written to PlayerPrefs by SaveGame so
 * LoadSave can restore an unfinished level. Hints compare Paths with the precomputed Solutions,
 * and OnComplete records stars, progress and achievements before the next scene load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Scripts.Services;
using UnityEngine;

public class Game : MonoBehaviour
{
    #region --= VARS =--

    public GameObject CellPrefab;
    public GameObject GameFieldPanel;
    public GameObject StorePanel;
    public GameObject CompletePanel;
    public GameObject Stars1;
    public GameObject Stars2;
    public GameObject Stars3;
    public GameObject Stars;
    public GameObject FogPanel;
    public GameObject Step1;
    public GameObject Step2;
    public GameObject Step3;
    public GameObject Step4;
    public GameObject Step5;
    public GameObject Step6;
    public GameObject VideoReadySprite;
    public GameObject HintRewardedPanel;
    public GameObject NoAdsBtn;
    public GameObject MainPanel;
    public GameObject hintBtn;

    public UILabel hintCountLbl;
    public UILabel levelLabel;
    public UILabel pathCountLabel;
    public UILabel moveCountLabel;
    public UILabel price1;
    public UILabel price2;
    public UILabel price3;
    public UILabel sizeLabel;
    public UILabel store1;
    public UILabel store2;
    public UILabel store3;
    public UILabel store4;
    public UILabel tut1;
    public UILabel tut2;
    public UILabel tut3;
    public UILabel tut4;
    public UILabel completeLbl;
    public UILabel pathsLbl;
    public UILabel movesLbl;

    /// <summary>
    /// Indexed [row, column]; row i is drawn downward and column j to the right in CreateField.
    /// </summary>
    public static GameObject[,] GameField = null; // Габаритное поле, GameObject всех клеток

    /// <summary>
    /// Holds the number read for each cell: 0 for empty, otherwise the pair value that also serves
    /// as an index into Colors.
    /// </summary>
    public static int[,] GameFieldSolution = null; // Решение пазла

    public Color[] Colors; // Цвета

    public static List<string> LettersUsed = null; // Буквы которые были использованы

    /// <summary>
    /// Entries are X and Y concatenated as text, for example "23" for row 2, column 3; ActivateCell
    /// adds them and ShowPath, ShowPathNoDelay and DeletePath clear the list.
    /// </summary>
    public static List<string> CooUsed = null; // Координаты которые были использованы

    public static int FieldSize = 6; // 6x6 Размер итогового поля

    /// <summary>
    /// Counts every nonzero cell and is then halved in FillField, because each pair has exactly two
    /// numbered cells; 10 numbered cells give 5.
    /// </summary>
    public static int PairCount = 0; // Кол-во уникальных начал-концов маршрутов

    public static List<Path> Paths = null;

    public static List<Point> OpenedCells = null;

    public static List<StartPoint> PathOptions = null; // Первые возможные точки всех возможных маршрутов

    public static List<Solution> Solutions = null; // Варианты всех возможных сборок всех маршрутов

    public static int Level = 1; // Уровень

    public static int LevelCount = 0; // Количество уровней
    
    /// <summary>
    /// Compared with PairCount in GetStarsCount, so each move beyond one per pair costs stars.
    /// </summary>
    public static int MoveCount = 0; // Количество ходов

    public static float showPathSpeed = 0.2f; // Скорость отрисовки маршрута

    /// <summary>
    /// Set in Start; static code such as ShowPath reaches instance members through it.
    /// </summary>
    public static Game instance; // Для статических методов

    public static Difficulty Diff = Difficulty.Classic5; // Сложность

    public static bool BeamMode = false;

    public static bool hintMode = false; // В каком режим сейчас

    public static bool uiLocked = false; // Нажимать ли вообще

    public static Cell StartCell; // Начальная точка

    public static Path cPath = null; // Текущий маршрут

    public static bool InternetChecked = false;

    public static bool Internet = false;

    private bool back = false;

    public AnimationCurve animCurve;

    public static int tutStep = 1;

    public static int adDone = 0;

    public static DateTime lastAdTime = DateTime.Now;

    #endregion

    #region --= START METHODS =--

    /// <summary>
    /// The order matters: the static lists must be emptied before CreateField, FillField and
    /// FillPathOptions refill them, and FieldSize must be set before CreateField sizes the arrays.
    /// </summary>
    private void Start() {
        instance = this;

        MainPanel.GetComponent<TweenAlpha>().PlayForward();

        LettersUsed = new List<string>();
        CooUsed = new List<string>();
        Paths = new List<Path>();
        OpenedCells = new List<Point>();
        PathOptions = new List<StartPoint>();
        Solutions = new List<Solution>();
        hintMode = false;
        uiLocked = false;
        Menu.played = true;
        UpdateHintsCount();
        MoveCount = 0;

        // The difficulty's integer value plus four gives the side length used for both arrays and
        // the size label.
        FieldSize = (int)Diff + 4;
        sizeLabel.text = FieldSize + "x" + FieldSize;
        levelLabel.text = Level.ToString();

        CreateField();
        FillField();
        FillPathOptions();

        UpdatePathCount();
        UpdateMoveCount();

        tutStep = 1;

        store1.text = Localizations.Strings["freeHint"];
        store2.text = Localizations.Strings["hints20"];
        store3.text = Localizations.Strings["hints50"];
        store4.text = Localizations.Strings["removeAds"];

        completeLbl.text = Localizations.Strings["levelComplete"];

        tut1.text = Localizations.Strings["tutStep1"];
        tut2.text = Localizations.Strings["tutStep2"];
        tut3.text = Localizations.Strings["tutStep3"];
        tut4.text = Localizations.Strings["tutStep4"];

        pathsLbl.text = Localizations.Strings["pairs"];
        movesLbl.text = Localizations.Strings["moves"];

        // The tutorial runs only on the first level of Classic5; the hint button stays hidden
        // until then so the tutorial cannot be skipped with a hint.
        if (Level == 1 && Diff == Difficulty.Classic5) {
            hintBtn.SetActive(false);
            FogPanel.SetActive(true);
            Step1.SetActive(true);
        }

        SetFieldScale();

        Admob.UpdateVideoReadySprite();

        // With ads enabled an interstitial is requested ahead of time so ShowAd can show it after
        // a level; otherwise the no-ads store button is greyed out.
        if (!Admob.NoAd) {
            Admob.instance.RequestInterstitial();
        } else {
            DisableNoAdsBtn();
        }

        // Each price label joins the store product's localized price and its ISO currency code, so
        // it needs the store controller to have finished loading before this scene starts.
        price1.text = InApp.m_StoreController.products.WithID(InApp.hints20).metadata.localizedPrice.ToString()
                    + " " + InApp.m_StoreController.products.WithID(InApp.hints20).metadata.isoCurrencyCode;

        price2.text = InApp.m_StoreController.products.WithID(InApp.hints50).metadata.localizedPrice.ToString()
                      + " " + InApp.m_StoreController.products.WithID(InApp.hints50).metadata.isoCurrencyCode;

        price3.text = InApp.m_StoreController.products.WithID(InApp.noads).metadata.localizedPrice.ToString()
                      + " " + InApp.m_StoreController.products.WithID(InApp.noads).metadata.isoCurrencyCode;

        Menu.soundGO.GetComponent<Sound>().PlayStart();
    }

    private void Update() {
    }

    /// <summary>
    /// Only the three named difficulties change the panel scale; any other value keeps the scale
    /// the panel already has.
    /// </summary>
    private void SetFieldScale() {
        switch (Diff) {
            case Difficulty.Classic5:
                GameFieldPanel.transform.localScale = new Vector3(1.18f, 1.18f);
                break;
            case Difficulty.Classic6:
                GameFieldPanel.transform.localScale = new Vector3(1f, 1f);
                break;
            case Difficulty.Classic7:
                GameFieldPanel.transform.localScale = new Vector3(0.85f, 0.85f);
                break;
        }
    }

    // Создание пустых клеток поля
    private void CreateField() {
        GameField = new GameObject[FieldSize,FieldSize];
        GameFieldSolution = new int[FieldSize,FieldSize];

        // Смещение игрового поля для центрирования
        var centerOffset = 0f;

        // Разброс точек
        var cellSpacing = 66.8f;

        // На сколько скалировать префаб
        var scale = CellPrefab.transform.localScale.x;

        // Centering example: for a 5x5 grid GetCofOdd(5) is 2, so the offset is 133.6 and columns
        // 0 to 4 sit at -133.6 up to 133.6; for 6x6 GetCofEven(6) is 5, the offset is 5 times
        // 33.4, i.e. 167, and columns run from -167 to 167.
        if (FieldSize%2==1) {
            centerOffset = GetCofOdd(FieldSize)*cellSpacing;
        } else {
            centerOffset = GetCofEven(FieldSize)*(cellSpacing/2);
        }

        // Each row fades in 0.05 s later than the one above it, starting at 0.2 s, so the grid
        // appears top to bottom.
        var cDelay = 0.2f;

        for (var i = 0; i < FieldSize; i++) {
            for (var j = 0; j < FieldSize; j++) {
                var cell = Instantiate(CellPrefab);
                cell.transform.parent = GameFieldPanel.transform;
                cell.transform.localPosition = new Vector3((j*cellSpacing) - centerOffset, (i*cellSpacing*-1) + centerOffset + 20f, 0f);
                cell.transform.localScale = new Vector3(scale, scale);

                // Cells fade in unless a save exists for a level beyond the finished ones; in that
                // case LoadSave restores progress and the cells appear at once.
                if (!PlayerPrefs.HasKey(Diff + "Save") || Level <= PlayerPrefs.GetInt(Diff.ToString() + "Done")) {

                    cell.GetComponent<UIWidget>().alpha = 0;
                    var tw = cell.AddComponent<TweenAlpha>();
                    tw.from = 0;
                    tw.to = 1;
                    tw.duration = 0.2f;
                    tw.delay = cDelay;
                }

                GameField[i, j] = cell;
            }
            cDelay += 0.05f;
        }
    }

    // Заполнение габаритного игрового поля
    private void FillField() {
        // The resource path is "Levels/<difficulty>/<difficulty number>-<level>"; each text line
        // is a row of space-separated numbers, and the first FieldSize lines and tokens are read.
        var levelText =
            Resources.Load("Levels/" + Diff + "/" + (int) Diff + "-" + Level, typeof (TextAsset)) as TextAsset;

        // Stripping carriage returns lets files with either line ending split cleanly on newline.
        var levelFileText = levelText.text.Replace("\r", string.Empty);

        var splitLevelFileText = levelFileText.Split('\n');
        PairCount = 0;

        for (var i = 0; i < FieldSize; i++) {
            var cText = splitLevelFileText[i].Split(' ');

            for (var j = 0; j < FieldSize; j++) {

                // A token with "+" marks a route's end cell; only its first character is parsed,
                // so such a value must be a single digit.
                if (cText[j].Contains("+")) {
                    GameFieldSolution[i, j] = int.Parse(cText[j][0].ToString());
                    
                    GameField[i, j].GetComponent<Cell>().IsEnd = true;
                } else {
                    GameFieldSolution[i, j] = int.Parse(cText[j]);
                }

                GameField[i, j].GetComponent<Cell>().Value = GameFieldSolution[i, j];

                // Every numbered cell that is not an end becomes a StartPoint, so PathOptions gets
                // one entry per pair when each pair has exactly one "+" cell.
                if (GameFieldSolution[i, j] > 0 && !GameField[i, j].GetComponent<Cell>().IsEnd) {
                    var sp = new StartPoint(new Point(i, j));
                    sp.Value = GameFieldSolution[i, j];
                    PathOptions.Add(sp);
                }

                PairCount += GameFieldSolution[i, j] > 0
                    ? 1
                    : 0;

                GameField[i, j].GetComponent<Cell>().X = i;
                GameField[i, j].GetComponent<Cell>().Y = j;
                GameField[i, j].GetComponent<Cell>().UpdateState();
            }
        }
        PairCount /= 2;

        // Если найден сейв - загружаем его
        if (PlayerPrefs.HasKey(Diff + "Save") && Level > PlayerPrefs.GetInt(Diff.ToString() + "Done")) {
            LoadSave();
        }
    }

    // Заполнение вариантов сборок путей
    private void FillPathOptions() {
        // Each StartPoint fills its own Paths list with candidate routes, seeded with a list
        // holding only its own location.
        for (var i = 0; i < PathOptions.Count; i++) {
            var pth = new List<Point>();
            pth.Add(PathOptions[i].LocPoint);
            PathOptions[i].CalculateOptions(pth);
        }

        // Only the first StartPoint seeds the search; each of its candidates starts a depth-first
        // pass that adds one fitting route per later StartPoint, and PathOptions must not be
        // empty.
        for (var i = 0; i < 1; i++) {
            for (var j = 0; j < PathOptions[i].Paths.Count; j++) {
                var solution = new List<Path>();
                solution.Add(PathOptions[i].Paths[j]);
                CalculateSolutions(solution, i);
            }
        }
    }

    #endregion

    #region --= SHOW PATHS =--

    // Показать решения
    private IEnumerator ShowSolution() {
        // Always plays the first stored solution, route after route, with half a second between
        // cells.
        var pNum = 0;

        for (var i = 0; i < Solutions[pNum].Paths.Count; i++) {
            ActivateCell(Solutions[pNum].Paths[i].startPoint, Solutions[pNum].Paths[i].StartValue);

            for (var j = 0; j < Solutions[pNum].Paths[i].midPoints.Count; j++) {
                yield return new WaitForSeconds(0.5f);
                ActivateCell(Solutions[pNum].Paths[i].midPoints[j], Solutions[pNum].Paths[i].StartValue);
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    // Показать путь
    private IEnumerator ShowPath() {
        // Animates the most recently added route; input is locked until the last cell is drawn so
        // no other action can change Paths mid-animation.
        uiLocked = true;
        
        ActivateCell(Paths[Paths.Count - 1].startPoint, Paths[Paths.Count - 1].StartValue);

        StartCell = GameField[Paths[Paths.Count - 1].startPoint.X, Paths[Paths.Count - 1].startPoint.Y].GetComponent<Cell>();

        yield return new WaitForSeconds(showPathSpeed);

        for (var i = 0; i < Paths[Paths.Count - 1].midPoints.Count; i++) {
            ActivateCell(Paths[Paths.Count - 1].midPoints[i], Paths[Paths.Count - 1].StartValue);

            yield return new WaitForSeconds(showPathSpeed);
        }

        // The level ends once the number of routes equals the number of pairs.
        if (PairCount == Paths.Count) {
            instance.OnComplete();
        }

        uiLocked = false;
        
        // ActivateCell added every drawn cell to CooUsed; clearing it and StartCell returns to the
        // state with no route being drawn.
        CooUsed.Clear();
        StartCell = null;
    }

    // Загрузка сейва
    private void ShowPathNoDelay() {
        // Same steps as ShowPath without waits or the input lock, so LoadSave can redraw every
        // saved route in one frame.
        ActivateCell(Paths[Paths.Count - 1].startPoint, Paths[Paths.Count - 1].StartValue);

        StartCell = GameField[Paths[Paths.Count - 1].startPoint.X, Paths[Paths.Count - 1].startPoint.Y].GetComponent<Cell>();

        for (var i = 0; i < Paths[Paths.Count - 1].midPoints.Count; i++) {
            ActivateCell(Paths[Paths.Count - 1].midPoints[i], Paths[Paths.Count - 1].StartValue);
        }

        if (PairCount == Paths.Count) {
            instance.OnComplete();
        }

        CooUsed.Clear();
        StartCell = null;
    }

    /// <summary>
    /// Backtracking search: paths holds one route for each StartPoint up to index num, and each
    /// candidate of the next StartPoint that FitSolution accepts is appended, explored and then
    /// removed again. When every StartPoint has a route, the set is copied into a new Solution,
    /// because the shared list keeps changing as the search backs out. Example: with three start
    /// points each having two candidates, up to eight combinations are checked and only those that
    /// FitSolution accepts at every step are stored.
    /// </summary>
    private void CalculateSolutions(List<Path> paths, int num) {
        if (num + 1 == PathOptions.Count) {
            return;
        }

        for (var i = 0; i < PathOptions[num + 1].Paths.Count; i++) {
            if (Solution.FitSolution(paths, PathOptions[num + 1].Paths[i])) {
                paths.Add(PathOptions[num + 1].Paths[i]);

                if (paths.Count == PathOptions.Count) {
                    var solution = new Solution();
                    for (var k = 0; k < paths.Count; k++) {
                        var path = new Path(paths[k].StartValue);
                        path.startPoint = paths[k].startPoint;
                        path.midPoints.AddRange(paths[k].midPoints.GetRange(0, paths[k].midPoints.Count));
                        solution.Paths.Add(path);
                    }

                    Solutions.Add(solution);
                } else {
                    CalculateSolutions(paths, num + 1);
                }

                // Removing the route just added restores the list for the next candidate at this
                // depth.
                paths.RemoveAt(paths.Count - 1);
            }
        }
    }

 #endregion

    #region --= FIELD HANDLERS =--

    // Удалить путь
    public void DeletePath(Point p) {
        // Only the first route whose start point or mid points contain p is removed; its cells are
        // reset and the shared drawing lists are cleared.
        for (var i = 0; i < Paths.Count; i++) {
            if (Paths[i].midPoints.Contains(p) || Paths[i].startPoint.Equals(p)) {
                DeactivateCell(Paths[i].startPoint);

                foreach (var j in Paths[i].midPoints) {
                    DeactivateCell(j);
                }

                Paths.RemoveAt(i);
                UpdatePathCount();

                LettersUsed.Clear();
                CooUsed.Clear();
                break;
            }
        }
    }

    // Спрятать клетку
    private void DeactivateCell(Point p) {
        // Every cell loses its line and used and pressed flags; numbered cells also return to the
        // Colors[0] "dot" look.
        GameField[p.X, p.Y].GetComponent<Cell>().HideLines();

        GameField[p.X, p.Y].GetComponent<Cell>().Used = false;
        GameField[p.X, p.Y].GetComponent<Cell>().Pressed = false;

        if (GameField[p.X, p.Y].GetComponent<Cell>().Value != 0) {
            GameField[p.X, p.Y].GetComponent<Cell>().circle.color = Colors[0];
            GameField[p.X, p.Y].GetComponent<Cell>().circle.spriteName = "dot";
            GameField[p.X, p.Y].GetComponent<Cell>().circle.MakePixelPerfect();
        }
    }

    // Показать клетку
    private void ActivateCell(Point p, int color) {
        // The color argument is a route's StartValue used as an index into Colors, so Colors needs
        // an entry for every pair value in the level.
        var cell = GameField[p.X, p.Y].GetComponent<Cell>();

        cell.ShowLine();

        cell.Used = true;
        cell.Pressed = true;

        CooUsed.Add(p.X + string.Empty + p.Y);

        if (cell.Value != 0) {
           
            cell.circle.color = Colors[color];
            cell.circle.spriteName = "dot_white";
            cell.circle.MakePixelPerfect();
        }
    }

    // Сохранить игру
    public static void SaveGame() {
        // Only levels beyond the highest finished one are saved, so replaying a finished level
        // leaves its progress untouched.
        if (Level > PlayerPrefs.GetInt(Diff.ToString() + "Done")) {
            // Each route becomes one line: start value, end value, start point, then every mid
            // point, separated by commas; the final newline is dropped before storing.
            var s = string.Empty;

            for (var i = 0; i < Paths.Count; i++) {
                s += Paths[i].StartValue.ToString();
                s += "," + Paths[i].EndValue.ToString();
                s += "," + Paths[i].startPoint.ToString();

                foreach (var p in Paths[i].midPoints) {
                    s += "," + p;
                }

                s += "\n";
            }

            PlayerPrefs.SetString(Diff + "Save", s.Length > 0 ? s.Remove(s.Length - 1) : s);

            s = string.Empty;

            // Opened cells are stored as one comma-separated list under their own key, followed by
            // the move count under another.
            for (var i = 0; i < OpenedCells.Count; i++) {
                s += OpenedCells[i].ToString() + ",";
            }

            PlayerPrefs.SetString(Diff + "OpenedCells", s.Length > 0 ? s.Remove(s.Length - 1) : s);

            PlayerPrefs.SetInt(Diff + "MoveCount", MoveCount);
        }
    }

    // Загрузка сохраненной игры
    public void LoadSave() {
        // An empty or missing save splits into a single empty string, which the check below treats
        // as no routes.
        var data = PlayerPrefs.GetString(Diff + "Save").Split('\n');

        if (data.Length > 0 && data[0] != string.Empty) {
            foreach (var s in data) {
                var parse = s.Split(',');

                var path = new Path(0);
                path.StartValue = int.Parse(parse[0]);
                path.EndValue = int.Parse(parse[1]);
                // Points are read from characters 0 and 2 of each entry, so the saved point text
                // must start with a single-digit X, one separator character and a single-digit Y.
                path.startPoint = new Point(int.Parse(parse[2][0].ToString()), int.Parse(parse[2][2].ToString()));

                ActivateCell(path.startPoint, path.StartValue);

                for (var i = 3; i < parse.Length; i++) {
                    var p = new Point(int.Parse(parse[i][0].ToString()), int.Parse(parse[i][2].ToString()));
                    path.midPoints.Add(p);
                }

                // The route is appended before ShowPathNoDelay, which always draws the last entry
                // in Paths.
                Paths.Add(path);

                ShowPathNoDelay();
                UpdatePathCount();
            }
        }

        data = PlayerPrefs.GetString(Diff + "OpenedCells").Split(',');

        if (data.Length > 0 && data[0] != string.Empty) {
            for (var i = 0; i < data.Length; i++) {
                var p = new Point(int.Parse(data[i][0].ToString()), int.Parse(data[i][2].ToString()));
                OpenedCells.Add(p);
                GameField[p.X, p.Y].GetComponent<Cell>().Opened = true;
                GameField[p.X, p.Y].GetComponent<Cell>().UpdateState();
            }
        }

        // Returns 0 when no count was saved, so the move count starts from zero in that case.
        MoveCount = PlayerPrefs.GetInt(Diff + "MoveCount");

        UpdateMoveCount();
    }

    #endregion

    #region --= UI =--


    // Включить режим подсказки
    public void OnHintMode() {

        if (uiLocked) {
            return;
        }

        // Hints are a PlayerPrefs counter; with none left the store opens instead.
        if (PlayerPrefs.GetInt("Hints") > 0) {
            Menu.soundGO.GetComponent<Sound>().PlayHint();

            PlayerPrefs.SetInt("Hints", PlayerPrefs.GetInt("Hints") - 1);
            UpdateHintsCount();

            // With no routes drawn, the first route of the first stored solution is given.
            if (Paths.Count == 0) {
                Paths.Add(Solutions[0].Paths[0]);
                UpdatePathCount();
                StartCoroutine(ShowPath());
            } else {
                // Each solution is scored by how many of the player's routes it contains;
                // OrderByDescending keeps the original order among equal scores.
                for (var i = 0; i < Solutions.Count; i++) {
                    var count = 0;

                    for (var j = 0; j < Paths.Count; j++) {
                        if (Solutions[i].Paths.Contains(Paths[j])) {
                            count++;
                        }
                    }

                    Solutions[i].FitPaths = count;
                }

                Solutions = Solutions.OrderByDescending(o => o.FitPaths).ToList();

                // If the best solution contains every drawn route, its first route not yet drawn
                // is added and animated.
                if (Solutions[0].FitPaths == Paths.Count) {
                    foreach (var path in Solutions[0].Paths) {
                        if (!Paths.Contains(path)) {
                            Paths.Add(path);
                            UpdatePathCount();
                            StartCoroutine(ShowPath());
                            break;
                        }
                    }
                } else {
                    // Otherwise every drawn route outside the best solution is deleted, and point
                    // ends up holding the start of the last one removed.
                    var deletedPaths = new List<Path>();
                    Path dPath = null;
                    Point point = null;

                    for (var i = 0; i < Paths.Count; i++) {
                        if (!Solutions[0].Paths.Contains(Paths[i])) {
                            point = new Point(Paths[i].startPoint.X, Paths[i].startPoint.Y);
                            DeletePath(point);
                            UpdatePathCount();
                            // DeletePath removed this entry, so the next route now sits at i.
                            i--;
                        }
                    }

                    // The hint then gives the solution's route that starts where that deleted
                    // route started.
                    for (var i = 0; i < Solutions[0].Paths.Count; i++) {
                        if (Solutions[0].Paths[i].startPoint.Equals(point)) {
                            dPath = Solutions[0].Paths[i];
                            break;
                        }
                    }

                    // Drawn routes crossing the hinted route are deleted, walking backward so
                    // removals do not shift entries still to be visited.
                    for (var i = Paths.Count - 1; i >= 0; i--) {
                        if (Path.IsCrossed(Paths[i], dPath)) {
                            DeletePath(Paths[i].startPoint);
                            UpdatePathCount();
                        }
                    }

                    Paths.Add(dPath);
                    StartCoroutine(ShowPath());

                    UpdatePathCount();
                }
            }

            // Progress is saved after each hint, and the used-hint total feeds the 10 and 30 hint
            // achievements.
            SaveGame();

	    PlayerPrefs.SetInt("HintsUsed", PlayerPrefs.GetInt("HintsUsed") + 1);

	    GameCenterAI.CheckAchievement("Hints10", "HintsUsed", 10, GPGSIds.achievement_10_hint);
	    GameCenterAI.CheckAchievement("Hints30","HintsUsed", 30, GPGSIds.achievement_30_hints);
        } else {
            OnShowStore();
        }
    }

    public void OnComplete() {
        Menu.soundGO.GetComponent<Sound>().PlayWin();
        FogPanel.SetActive(true);

        // GetStarsCount must run before Stars is activated below, because it chooses which star
        // object Stars points to.
        var count = instance.GetStarsCount();

        if (Diff == Difficulty.Classic5 && Level == 1 && !PlayerPrefs.HasKey("Tutorialed")) {
            PlayerPrefs.SetInt("Tutorialed", 1);
            GameCenterAI.CheckAchievement("TutAch", "Tutorialed", 1, GPGSIds.achievement_basics);
        }

        // A level's stars are stored only when higher than its previous best.
        if (!PlayerPrefs.HasKey(Diff + "lvl" + Level) || PlayerPrefs.GetInt(Diff + "lvl" + Level) < count) {
            PlayerPrefs.SetInt(Diff + "lvl" + Level, count);
        }
        
        // Clearing the save keeps a finished level from being restored when it is loaded again.
        PlayerPrefs.DeleteKey(Diff + "Save");

        // Level now names the next level; OnNext loads it and OnPlayAgain steps back one.
        Level += 1;

        // The finished count advances only when the finished level was the next unfinished one:
        // with Done 3 and level 4 finished, Level becomes 5 and Done becomes 4, while replaying
        // level 2 changes nothing.
        if (PlayerPrefs.GetInt(Diff + "Done") == Level - 2) {
            PlayerPrefs.SetInt(Diff + "Done", Level - 1);
        }
        
        instance.CompletePanel.GetComponent<TweenPosition>().PlayForward();
        Stars.SetActive(true);

        // Stars from all three difficulties are summed for the score submission and the 50, 100
        // and 200 star achievements.
        var starsCount = Map.GetStarsCount(Difficulty.Classic5) + Map.GetStarsCount(Difficulty.Classic6) + Map.GetStarsCount(Difficulty.Classic7);

	    GameCenterAI.onSubmitScore(starsCount);
        GameCenterAI.CheckAchievement("Stars50",starsCount, 50, GPGSIds.achievement_50_stars);
        GameCenterAI.CheckAchievement("Stars100",starsCount, 100, GPGSIds.achievement_100_stars);
        GameCenterAI.CheckAchievement("Stars200",starsCount, 200, GPGSIds.achievement_200_stars);

        // Finishing the last level of a difficulty checks that difficulty's master achievement.
        if (Level > Map.GetLevelCount(Diff)) {
            if (Diff == Difficulty.Classic5) {
                GameCenterAI.CheckAchievement(Difficulty.Classic5 + "MasterAch", 1, 1, GPGSIds.achievement_5x5_master);
            }

            if (Diff == Difficulty.Classic6) {
                GameCenterAI.CheckAchievement(Difficulty.Classic6 + "MasterAch", 1, 1, GPGSIds.achievement_6x6_master);
            }

            if (Diff == Difficulty.Classic7) {
                GameCenterAI.CheckAchievement(Difficulty.Classic7 + "MasterAch", 1, 1, GPGSIds.achievement_7x7_master);
            }
        }

        StartCoroutine(ShowAd());
    }

    /// <summary>
    /// Every finished level adds one to adDone; the interstitial shows once adDone reaches 4 or
    /// more than three minutes have passed since lastAdTime, and showing it resets adDone to 0.
    /// </summary>
    private IEnumerator ShowAd() {
	    adDone++;

        if (!Admob.NoAd) {
            if (adDone >= 4 || lastAdTime.AddMinutes(3) < DateTime.Now) {
                yield return new WaitForSeconds(0f);
                Admob.instance.ShowInterstitial();
                adDone = 0;
            }
        } else {
            DisableNoAdsBtn();
        }
    }

    public int GetStarsCount() {
        // Stars come from moves beyond one per pair: with 5 pairs, 6 moves gives 3 stars, 7 gives
        // 2, and 8 or more give 1.
        var s = MoveCount - PairCount;
        var count = 0;

        if (Diff == Difficulty.Classic5) {
            if (s <= 1) {
                count = 3;
            } else if (s <= 2) {
                count = 2;
            } else {
                count = 1;
            }
        } else if (Diff == Difficulty.Classic6) {
            if (s <= 1) {
                count = 3;
            } else if (s <= 2) {
                count = 2;
            } else {
                count = 1;
            }
        } else if (Diff == Difficulty.Classic7) {
            if (s <= 1) {
                count = 3;
            } else if (s <= 2) {
                count = 2;
            } else {
                count = 1;
            }
        }

        // A count of 0, for a difficulty not handled above, also falls through to Stars3.
        if (count == 1) {
            Stars = Stars1;
        } else if (count == 2) {
            Stars = Stars2;
        } else {
            Stars = Stars3;
        }

        return count;
    }

    public void UpdateHintsCount() {
        // With no hints left the label shows "+" to point to the store.
        hintCountLbl.text = PlayerPrefs.GetInt("Hints") > 0 ? PlayerPrefs.GetInt("Hints").ToString() : "+";
    }

    public void UpdateMoveCount() {
        moveCountLabel.text = string.Empty + MoveCount;
    }



    public void UpdatePathCount() {
        // Shows drawn routes over total pairs, for example "2/5".
        pathCountLabel.text = string.Empty + Paths.Count + "/" + PairCount;
    }

    // Показать магазин
    public void OnShowStore() {
        Menu.soundGO.GetComponent<Sound>().PlayButton();

        FogPanel.SetActive(true);
        StorePanel.GetComponent<TweenPosition>().PlayForward();
    }

    // Свернуть магазин
    public void OnCloseStore() {
        // Ignored while a route is being animated, so the fog and store panel stay as they are.
        if (uiLocked) {
            return;
        }

        Menu.soundGO.GetComponent<Sound>().PlayButton();

        FogPanel.SetActive(false);
        StorePanel.GetComponent<TweenPosition>().PlayReverse();
    }


    // Бесплатная подсказка
    public void OnGetFreeHint() {
        // Nothing happens unless a rewarded video is already loaded.
        if (GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded()) {
            Menu.soundGO.GetComponent<Sound>().PlayButton();

            Admob.instance.ShowRewardedVideo();
            OnCloseStore();
        }
    }

    // Купить подсказки
    public void OnGet10Hints() {
        Menu.soundGO.GetComponent<Sound>().PlayButton();

        // Buys the hints20 product.
        InApp.instance.BuyConsumable(InApp.hints20);
    }
    
    // Купить подсказки
    public void OnGet25Hints() {
        Menu.soundGO.GetComponent<Sound>().PlayButton();

        // Buys the hints50 product.
        InApp.instance.BuyConsumable(InApp.hints50);

    }

    // Убрать рекламу
    public void OnNoAds() {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        InApp.instance.BuyNonConsumable();

        OnCloseStore();
    }

    public void OnCloseRewarded()
    {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        FogPanel.SetActive(false);
        // Resetting the tween snaps the reward panel back to its start position without animating.
        HintRewardedPanel.GetComponent<TweenPosition>().ResetToBeginning();
    }

    // Следующий левл
    public void OnNext() {

        // Level was already advanced by OnComplete; past the last level the map opens, otherwise
        // reloading the game scene runs Start with the new Level.
        if (Level > Map.GetLevelCount(Diff)) {
            Application.LoadLevel("map");
        } else {
            Application.LoadLevel("game");
        }
    }

    // Назад в меню
    public void OnBack() {
        if (uiLocked) {
            return;
        }
        Menu.soundGO.GetComponent<Sound>().PlayButton();

        // The flag tells OnAlphaFinished that the fade-out was started by this back action.
        back = true;
        MainPanel.GetComponent<TweenAlpha>().PlayReverse();
    }

    public void OnAlphaFinished() {
        // Without the flag nothing happens when a main-panel fade ends.
        if (!back) return;

        // A player who never finished the tutorial goes back to the main menu; others go to the
        // level list for the current difficulty.
        if (!PlayerPrefs.HasKey("Tutorialed")) {
            Application.LoadLevel("menu");
        } else {
            Levels.Diff = Diff;
            Application.LoadLevel("levels");

        }
    }

    // Рестарт
    public void OnRestart() {
        if (uiLocked) {
            return;
        }
        
        // Deleting the save before reloading makes Start build a fresh level instead of restoring
        // drawn routes.
        PlayerPrefs.DeleteKey(Diff + "Save");
	    Application.LoadLevel("game");
    }

    public void OnPlayAgain() {
        // Undoes the Level increment from OnComplete so the same level is loaded again.
        Level = Level - 1;
        Application.LoadLevel("game");
    }


    // Туториал ++

    public void OnOkStep1() {
        // The tutorial moves through six steps in order, each handler hiding the current step,
        // showing the next and advancing tutStep; the fog is shown with steps 3, 5 and 6 and
        // hidden with steps 2 and 4 and after step 6.
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        FogPanel.SetActive(false);
        Step1.SetActive(false);
        Step2.SetActive(true);
        tutStep++;
    }

    public void ShowStep3() {
        Step2.SetActive(false);
        FogPanel.SetActive(true);
        Step3.SetActive(true);
        tutStep++;
    }

    public void OnOkStep3() {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        FogPanel.SetActive(false);
        Step3.SetActive(false);
        Step4.SetActive(true);
        tutStep++;
    }
    
    public void ShowStep5() {
        Step4.SetActive(false);
        FogPanel.SetActive(true);
        Step5.SetActive(true);
        tutStep++;
    }

    public void OnOkStep5() {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        Step5.SetActive(false);
        Step6.SetActive(true);
        tutStep++;
    }

    public void OnOkStep6() {
        Menu.soundGO.GetComponent<Sound>().PlayButton();
        FogPanel.SetActive(false);
        Step6.SetActive(false);
        tutStep++;

    }

    // Туториал --

    public void DisableNoAdsBtn() {
        // Greying the sprite and disabling its collider leaves the button visible while ignoring
        // taps.
        NoAdsBtn.GetComponent<UISprite>().color = Color.gray;
        NoAdsBtn.GetComponent<BoxCollider>().enabled = false;
    }

    #endregion

    #region --= MATH =--

    /// <summary>
    /// Expects an odd a of 3 or more and returns (a - 1) / 2 by counting steps of two from 1: a = 7
    /// gives 3.
    /// </summary>
    public static int GetCofOdd(int a) {
        int b = 0;
        int c = 1;
        do {
            c = c + 2;
            b++;
        } while (a != c);
        return b;
    }

    /// <summary>
    /// Expects an even a of 4 or more and returns a - 1 by stepping c and b together in twos: a = 6
    /// gives 5.
    /// </summary>
    public static int GetCofEven(int a) {
        int b = 1;
        int c = 2;
        do {
            c = c + 2;
            b = b + 2;
        } while (a != c);
        return b;
    }

    #endregion
}
