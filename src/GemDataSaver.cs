/// <summary>
/// Captures a gem's kind, color, line direction, blast radius, cell reference and timer countdown,
/// which GemData.RestoreFromSave reads back; other GemData state is not captured.
/// </summary>
public class GemDataSaver {

    public GemDataSaver(GemData data) {
        libItem = data.libItem;
        color = data.color;
        isVertical = data.isVertical;
        blowRadius = data.blowRadius;
        cell = data.cell;
        turnsTillExplotion = data.turnsTillExplosion;
    }

    public GemLibItem libItem;
    public ColorLibItem color;
    public bool isVertical;
    public int blowRadius;
    public CellData cell;
    public int turnsTillExplotion;
}
