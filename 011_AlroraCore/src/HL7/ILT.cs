namespace Alrora.Core.HL7;

/// <summary>
/// Typed view of the ILT segment. Many of its fields mirror IIM fields but sit at different
/// positions: the lot number is field 2 here and field 3 in IIM.
/// </summary>
public class ILT : BaseSegment
{
    private SI _setId_ILT_01;
    private ST _inventoryLotNumber_02;
    private DTM _inventoryExpirationDate_03;
    private DTM _inventoryReceivedDate_04;
    private NM _inventoryReceivedQuantity_05;
    private CWE _inventoryReceivedQuantityUnit_06;
    private MO _inventoryReceivedItemCost_07;
    private DTM _inventoryOnHandDate_08;
    private NM _inventoryOnHandQuantity_09;
    private CWE _inventoryOnHandQuantityUnit_10;

    /// <summary>
    /// The name passed here identifies the segment, so it must stay "ILT".
    /// </summary>
    public ILT() : base("ILT")
    {
    }
    
    /// <summary>
    /// Set ID - ILT
    /// </summary>
    public SI SetId_ILT_01
    {
        // The set ID numbers repeated ILT segments within a message. Position 1 is the first field
        // after the segment name.
        get => _setId_ILT_01 ??= new SI { Position = 1, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory Lot Number
    /// </summary>
    public ST InventoryLotNumber_02
    {
        // Positions are shifted by one compared with IIM, so values cannot be copied between the
        // two classes by field number.
        get => _inventoryLotNumber_02 ??= new ST { Position = 2, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory Expiration Date
    /// </summary>
    public DTM InventoryExpirationDate_03
    {
        get => _inventoryExpirationDate_03 ??= new DTM { Position = 3, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory Received Date
    /// </summary>
    public DTM InventoryReceivedDate_04
    {
        get => _inventoryReceivedDate_04 ??= new DTM { Position = 4, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory Received Quantity
    /// </summary>
    public NM InventoryReceivedQuantity_05
    {
        get => _inventoryReceivedQuantity_05 ??= new NM { Position = 5, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory Received Quantity Unit
    /// </summary>
    public CWE InventoryReceivedQuantityUnit_06
    {
        get => _inventoryReceivedQuantityUnit_06 ??= new CWE { Position = 6, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory Received Item Cost
    /// </summary>
    public MO InventoryReceivedItemCost_07
    {
        // An MO cost holds an amount plus a currency component.
        get => _inventoryReceivedItemCost_07 ??= new MO { Position = 7, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory On Hand Date
    /// </summary>
    public DTM InventoryOnHandDate_08
    {
        get => _inventoryOnHandDate_08 ??= new DTM { Position = 8, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory On Hand Quantity
    /// </summary>
    public NM InventoryOnHandQuantity_09
    {
        get => _inventoryOnHandQuantity_09 ??= new NM { Position = 9, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory On Hand Quantity Unit
    /// </summary>
    public CWE InventoryOnHandQuantityUnit_10
    {
        get => _inventoryOnHandQuantityUnit_10 ??= new CWE { Position = 10, Segment = Segment };
    }
}
