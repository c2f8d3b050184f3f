/// <summary>
/// Flat row of the vouchers table, keyed by IdVoucher, with nearly every attribute stored as a
/// string. It also converts itself into the Field-wrapped EVVIVIAVoucher object. That conversion
/// creates one wrapper per mapped attribute and copies the row's value into it.
/// </summary>
[EasySQLiteManager.TableName("vouchers")]
public class EVVIVIAVoucherDTO : EVVIVIABaseDTO
{
    [EasySQLiteManager.PrimaryKey]
    public long IdVoucher { get; set;}
    /// <summary>
    /// Links the voucher to an installer; DBManagerTest selects and counts vouchers by this value.
    /// </summary>
    public string InstallerUsername { get; set; }
    public string Acc { get; set; }
    public string Bb { get; set; }
    public string BitmaskList { get; set; }
    public string BoxPosition { get; set; }
    public string Cif { get; set; }
    public string Contract { get; set; }
    public string ContractState { get; set; }
    public string Gps { get; set; }
    public string Gsm { get; set; }
    public string IdContract { get; set; }
    public string Imei { get; set; }
    public string InstallationBitmask { get; set; }
    public string InstallationBitmaskDesiderata { get; set; }
    public string Link_anchor_dispositivo { get; set; }
    public string Name { get; set; }
    public string Plate { get; set; }
    public string Signature { get; set; }
    public string Surname { get; set; }
    public string TerminalState { get; set; }
    public string VehicleColor { get; set; }
    public string VehicleMake { get; set; }
    public string VehicleModel { get; set; }
    public string Vin { get; set; }
    public long startDate { get; set;}
    public bool Completed { get; set; }

    /// <summary>
    /// Builds an EVVIVIAVoucher from the row. Each mapped attribute gets a new Field, except
    /// BitmaskList, which gets a BitmaskList, and the DTO value is written into it.
    /// InstallerUsername, Contract, IdContract, startDate and Completed are not copied.
    /// </summary>
    public static EVVIVIAVoucher ToEvviviaVoucher(EVVIVIAVoucherDTO evviviaVoucherDto)
    {
        EVVIVIAVoucher evviviaVoucher = new EVVIVIAVoucher();

        // Every wrapper is created before any value is set, because the assignments below only
        // write into Value or StringValue and never create the wrapper.
        evviviaVoucher.Acc = new Field();
        evviviaVoucher.Bb = new Field();
        evviviaVoucher.BitmaskList = new BitmaskList();
        evviviaVoucher.BoxPosition = new Field();
        evviviaVoucher.Cif = new Field();
        evviviaVoucher.ContractState = new Field();
        evviviaVoucher.Gps = new Field();
        evviviaVoucher.Gsm = new Field();
        evviviaVoucher.IdVoucher = new Field();
        evviviaVoucher.Imei = new Field();
        evviviaVoucher.InstallationBitmask = new Field();
        evviviaVoucher.InstallationBitmaskDesiderata = new Field();
        evviviaVoucher.Link_anchor_dispositivo = new Field();
        evviviaVoucher.Name = new Field();
        evviviaVoucher.Plate = new Field();
        evviviaVoucher.Signature = new Field();
        evviviaVoucher.Surname = new Field();
        evviviaVoucher.TerminalState = new Field();
        evviviaVoucher.VehicleColor = new Field();
        evviviaVoucher.VehicleMake = new Field();
        evviviaVoucher.VehicleModel = new Field();
        evviviaVoucher.Vin = new Field();

        // DTO strings are copied as they are, nulls included; no trimming or defaults are applied.
        evviviaVoucher.Acc.Value = evviviaVoucherDto.Acc;
        evviviaVoucher.Bb.Value = evviviaVoucherDto.Bb;
        // BitmaskList is the only member set through StringValue instead of Value.
        evviviaVoucher.BitmaskList.StringValue = evviviaVoucherDto.BitmaskList;
        evviviaVoucher.BoxPosition.Value = evviviaVoucherDto.BoxPosition;
        evviviaVoucher.Cif.Value = evviviaVoucherDto.Cif;
        evviviaVoucher.ContractState.Value = evviviaVoucherDto.ContractState;
        evviviaVoucher.Gps.Value = evviviaVoucherDto.Gps;
        evviviaVoucher.Gsm.Value = evviviaVoucherDto.Gsm;
        // The only non-string source: the numeric key is turned into text, so IdVoucher 12345
        // becomes "12345".
        evviviaVoucher.IdVoucher.Value = evviviaVoucherDto.IdVoucher.ToString();
        evviviaVoucher.Imei.Value = evviviaVoucherDto.Imei;
        evviviaVoucher.InstallationBitmask.Value = evviviaVoucherDto.InstallationBitmask;
        evviviaVoucher.InstallationBitmaskDesiderata.Value = evviviaVoucherDto.InstallationBitmaskDesiderata;
        evviviaVoucher.Link_anchor_dispositivo.Value = evviviaVoucherDto.Link_anchor_dispositivo;
        evviviaVoucher.Name.Value = evviviaVoucherDto.Name;
        evviviaVoucher.Plate.Value = evviviaVoucherDto.Plate;
        evviviaVoucher.Signature.Value = evviviaVoucherDto.Signature;
        evviviaVoucher.Surname.Value = evviviaVoucherDto.Surname;
        evviviaVoucher.TerminalState.Value = evviviaVoucherDto.TerminalState;
        evviviaVoucher.VehicleColor.Value = evviviaVoucherDto.VehicleColor;
        evviviaVoucher.VehicleMake.Value = evviviaVoucherDto.VehicleMake;
        evviviaVoucher.VehicleModel.Value = evviviaVoucherDto.VehicleModel;
        evviviaVoucher.Vin.Value = evviviaVoucherDto.Vin;

        return evviviaVoucher;
    }
}
