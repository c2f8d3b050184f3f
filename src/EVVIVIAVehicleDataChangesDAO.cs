/// <summary>
/// Voucher-item DAO for vehicle data change rows, numbered and ordered by IdChange.
/// </summary>
public class EVVIVIAVehicleDataChangesDAO : EVVIVIAVoucherItemDAO<EVVIVIAVehicleDataChangesDTO> {
	public EVVIVIAVehicleDataChangesDAO() : base("IdChange") {
	}
}
