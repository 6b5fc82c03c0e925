namespace Alrora.Core.HL7;

/// <summary>
/// Typed view of the IIM segment. Each field wrapper is created on first access and cached, so
/// repeated reads return the same instance bound to the same position.
/// </summary>
public class IIM : BaseSegment
{
    /// <summary>
    /// Fields stay null until their property is first read. A segment whose fields are never
    /// touched allocates no wrappers.
    /// </summary>
    private CWE _primaryKeyValue_IIM_01;
    private CWE _serviceItemCode_02;
    private ST _inventoryLotNumber_03;
    private DTM _inventoryExpirationDate_04;
    private CWE _inventoryManufacturerName_05;
    private CWE _inventoryLocation_06;
    private DTM _inventoryReceivedDate_07;
    private NM _inventoryReceivedQuantity_08;
    private CWE _inventoryReceivedQuantityUnit_09;
    private MO _inventoryReceivedItemCost_10;
    private DTM _inventoryOnHandDate_11;
    private NM _inventoryOnHandQuantity_12;
    private CWE _inventoryOnHandQuantityUnit_13;
    private CNE _procedureCode_14;
    private FieldNodeList<CNE> _procedureCodeModifier_15;

    /// <summary>
    /// The segment name passed to the base constructor is the three-letter identifier the segment
    /// is written with, so it must match the class.
    /// </summary>
    public IIM() : base("IIM")
    {
    }
    
    /// <summary>
    /// Primary key Field
    /// </summary>
    public CWE PrimaryKeyValue_IIM_01
    {
        // The null-coalescing assignment creates the wrapper once and reuses it afterwards.
        // Position 1 is the first field after the segment name, not the name itself.
        get => _primaryKeyValue_IIM_01 ??= new CWE { Position = 1, Segment = Segment };
    }
        
    /// <summary>
    /// Unique service item reference number used by a specific
    /// organization for internal cost calculations.
    /// </summary>
    public CWE ServiceItemCode_02
    {
        // Every wrapper copies Segment at creation time, so it binds to whatever Segment holds on
        // the first read of this property.
        get => _serviceItemCode_02 ??= new CWE { Position = 2, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory Lot Number.
    /// </summary>
    public ST InventoryLotNumber_03
    {
        get => _inventoryLotNumber_03 ??= new ST { Position = 3, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory Expiration Date.
    /// </summary>
    public DTM InventoryExpirationDate_04
    {
        // A DTM is a timestamp, while DT holds only a date. Changing the type here changes how the
        // value is parsed.
        get => _inventoryExpirationDate_04 ??= new DTM { Position = 4, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory Manufacturer Name.
    /// </summary>
    public CWE InventoryManufacturerName_05
    {
        get => _inventoryManufacturerName_05 ??= new CWE { Position = 5, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory Location.
    /// </summary>
    public CWE InventoryLocation_06
    {
        get => _inventoryLocation_06 ??= new CWE { Position = 6, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory Received Date.
    /// </summary>
    public DTM InventoryReceivedDate_07
    {
        get => _inventoryReceivedDate_07 ??= new DTM { Position = 7, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory Received Quantity.
    /// </summary>
    public NM InventoryReceivedQuantity_08
    {
        get => _inventoryReceivedQuantity_08 ??= new NM { Position = 8, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory Received Quantity Unit
    /// </summary>
    public CWE InventoryReceivedQuantityUnit_09
    {
        get => _inventoryReceivedQuantityUnit_09 ??= new CWE { Position = 9, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory Received Item Cost
    /// </summary>
    public MO InventoryReceivedItemCost_10
    {
        // MO fields carry an amount and a currency as components, not a single number.
        get => _inventoryReceivedItemCost_10 ??= new MO { Position = 10, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory On Hand Date
    /// </summary>
    public DTM InventoryOnHandDate_11
    {
        get => _inventoryOnHandDate_11 ??= new DTM { Position = 11, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory On Hand quantity
    /// </summary>
    public NM InventoryOnHandQuantity_12
    {
        get => _inventoryOnHandQuantity_12 ??= new NM { Position = 12, Segment = Segment };
    }
        
    /// <summary>
    /// Inventory On Hand Quantity Unit
    /// </summary>
    public CWE InventoryOnHandQuantityUnit_13
    {
        get => _inventoryOnHandQuantityUnit_13 ??= new CWE { Position = 13, Segment = Segment };
    }
        
    /// <summary>
    /// Procedure Code
    /// </summary>
    public CNE ProcedureCode_14
    {
        // The procedure code is a single CNE value. Only its modifiers in field 15 repeat.
        get => _procedureCode_14 ??= new CNE { Position = 14, Segment = Segment };
    }
        
    /// <summary>
    /// Procedure Code Modifier
    /// </summary>
    public FieldNodeList<CNE> ProcedureCodeModifier_15
    {
        // A repeating field is a list built with the segment and the field number, not a single
        // wrapper with Position set. Each list item is one repetition of field 15.
        get => _procedureCodeModifier_15 ??= new(Segment, 15); 
    }
}
