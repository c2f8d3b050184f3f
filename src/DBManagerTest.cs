/*
 * Manual checks of the voucher data access object, to be wired to UI events. They insert two
 * vouchers under one installer, update and delete one by its id, then list and count that
 * installer's vouchers, all through the DBManager singleton, which must have finished Start first.
 */
using System.Collections.Generic;
using UnityEngine;

public class DBManagerTest : MonoBehaviour
{
    public void InsertTestVoucher()
    {
        EVVIVIAVoucherDTO voucherDTO = new EVVIVIAVoucherDTO();
        voucherDTO.InstallerUsername = "INST-1000001";
        voucherDTO.IdVoucher = 12345;
        voucherDTO.Name = "Mario";
        voucherDTO.Surname = "Rossi";
        DBManager.instance.VoucherDAO.insert(voucherDTO);

        // Same installer with a different id, so on an empty table the select and count below
        // report two rows.
        voucherDTO = new EVVIVIAVoucherDTO();
        voucherDTO.InstallerUsername = "INST-1000001";
        voucherDTO.IdVoucher = 7890;
        voucherDTO.Name = "Mario";
        voucherDTO.Surname = "Rossi";
        DBManager.instance.VoucherDAO.insert(voucherDTO);
    }

    public void UpdateTestVoucher()
    {
        EVVIVIAVoucherDTO voucherDTO = new EVVIVIAVoucherDTO();
        voucherDTO.InstallerUsername = "INST-1000001";
        voucherDTO.IdVoucher = 12345;
        voucherDTO.Name = "Giovanni";
        voucherDTO.Surname = "Bianchi";
        DBManager.instance.VoucherDAO.update(voucherDTO);
    }

    public void DeleteTestVoucher()
    {
        EVVIVIAVoucherDTO voucherDTO = new EVVIVIAVoucherDTO();
        // Only the key is filled; every other field keeps its default.
        voucherDTO.IdVoucher = 12345;
        DBManager.instance.VoucherDAO.delete(voucherDTO);
    }

    public void SelectTestVouchers()
    {
        IList<EVVIVIAVoucherDTO> voucherList = DBManager.instance.VoucherDAO.select("INST-1000001");
        Debug.LogWarning("VoucherList Count: " + voucherList.Count);

        foreach (EVVIVIAVoucherDTO evviviaVoucherDTO in voucherList)
        {
            Debug.LogWarning("VOUCHERS DTO ID:" + evviviaVoucherDTO.IdVoucher + " Name:" + evviviaVoucherDTO.Name + "Surname:" + evviviaVoucherDTO.Surname);
        }
    }

    public void CountTestVouchers()
    {
        long count = DBManager.instance.VoucherDAO.count("INST-1000001");
        Debug.LogWarning("VOUCHER COUNT: " + count);
    }
}
