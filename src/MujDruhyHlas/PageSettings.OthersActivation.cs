/*
 * Event handlers and display helpers for the "Others" and activation part of the settings page.
 * One handler runs a file action on the Home Assistant configuration folder and reloads it after a
 * download. Another pushes a list page that scans for USB HID devices and saves the chosen
 * device's name when the user goes back. Two refresh methods write the activation state and the
 * Home Assistant address and token into page labels, and the activation result is also stored in
 * GlobalStatic.AppActivationState.
 */
using AppThis.Global;
using XUtils.Commun.USBHID;
using XUtils.Controls;
using XUtils.Security;
using System.IO;
using Utils;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MujDruhyHlas;

public partial class PageSettings : ContentPage
{
    private async void OthersHomeAssistConfigOnClicked(object sender, EventArgs e)
    {
        // The button's ClassId must match an EnAction member name exactly, because Enum.Parse
        // throws on any other text.
        UtilsFilesWork.EnAction action = Enum.Parse<UtilsFilesWork.EnAction>(((Button)sender).ClassId);

        if (action == UtilsFilesWork.EnAction.Download)
        {
            // Only a download asks for confirmation, and declining returns before anything is
            // deleted.
            if (! await DisplayAlert("Konfigurace - Home Assistant!", "Pokračováním bude původní konfigurační soubor odstraněn!\n(Když nebude stažen nový, bude vytvořen výchozí prázdný!)\n(Konfigurační soubor může být pouze jeden!)", "OK", "Nepokračovat"))
            {
                return;
            }

            // The existing configuration folder is cleared before downloading, so only one
            // configuration file remains.
            await HomeAssistantUtils.ClearAll(Path.Combine(GlobalStatic.dirAppDataBase, "homeassistant"));
        }

        // Only a download gets a source list, made of the enabled URLs; other actions pass null.
        // Single selection limits the action to one file.
        await UtilsFilesWork.Main(action,
                                    "Home Assistent (konfigurace)",
                                    action == UtilsFilesWork.EnAction.Download ? GlobalSetup.Data.AppDataUrls.Urls.Where(item => item.Enable).ToArray() : null,
                                    Path.Combine("mujdruhyhlas", "homeassistant"),
                                    Path.Combine(GlobalStatic.dirAppDataBase, "homeassistant"),
                                    UtilsFilesWork.EnSelectType.Single,
                                    delDone: (UtilsFilesWork.EnDoneSelect done, object? obj) =>
                                    {
                                        // After a download the configuration is reloaded from the
                                        // folder and the labels are refreshed; other actions
                                        // reload nothing, and the done value is not checked.
                                        if (action == UtilsFilesWork.EnAction.Download)
                                        {
                                            HomeAssistantUtils.Init(Path.Combine(GlobalStatic.dirAppDataBase, "homeassistant"));
                                            ShowHomeAssistInfo();
                                        }

                                        return;
                                    });
    }

    private async void ExtDevSelect_ValueChanged(object? sender, EventArgs e)
    {
        // The previous pick is cleared so that an old device cannot be saved if the user goes back
        // without choosing.
        extDevSelectedInfo = null;

        PageListToSelectHor pageListToSelect = new PageListToSelectHor(null);
        pageListToSelect.CntViewList.HeaderText = "Externí ovládací zařízení";
        pageListToSelect.CntViewList.dataInOut = new DataInOutUni01
        {
            OnSelect = (data) =>
            {
                // A tapped Item stores its USBHIDInfo, Cancel clears the pick, and any other item
                // type leaves it as it was; the list's selection is then reset after every tap.
                if (data.ItemSelected is not null)
                {
                    if (((DataShowItemUni01)data.ItemSelected).ItemType == DataShowItemUni01.EnItemType.Item)
                    {
                        extDevSelectedInfo = (USBHIDInfo)((DataShowItemUni01)data.ItemSelected).Value;
                    }
                    else if (((DataShowItemUni01)data.ItemSelected).ItemType == DataShowItemUni01.EnItemType.Cancel)
                    {
                        extDevSelectedInfo = null;
                    }
                }

                data.ItemSelected = null;
            }
        };
        pageListToSelect.CntViewList.Init();

        pageListToSelect.OnPageControlAction = async (string action) =>
        {
            switch (action)
            {
                // "Action" rescans the devices: the list is locked and emptied, and on an Ok
                // result each device is added with the same fixed description. A failed or empty
                // scan leaves the list empty, and the info text is not shown.
                case "Action":

                    pageListToSelect.Busy = true;
                    pageListToSelect.CntViewList.SelectEnable = false;
                    pageListToSelect.CntViewList.dataInOut.ClearItems();

                    (XUtils.Commun.CommunConsts.EnDone doneOk, string info, List<USBHIDInfo>? devices) = await USBHIDMain.GetAll();

                    if (doneOk == XUtils.Commun.CommunConsts.EnDone.Ok)
                    {
                        if (devices is not null && devices.Count > 0)
                        {
                            foreach (USBHIDInfo device in devices)
                            {
                                DataShowItemUni01 item = new DataShowItemUni01
                                {
                                    Name = device.DevNameStr,
                                    Value = device,
                                    Description = "(External Special Keybord V2)",
                                    ToolTip = null,
                                    ItemType = DataShowItemUni01.EnItemType.Item
                                };

                                pageListToSelect.CntViewList.dataInOut.Items.Add(item);
                            }
                        }
                    }

                    // Busy and selection are restored whatever the scan returned.
                    pageListToSelect.Busy = false;
                    pageListToSelect.CntViewList.SelectEnable = true;

                    break;

                case "Back":

                    // Going back saves the device name only when an Item was picked, so a Cancel
                    // or no pick keeps the stored name unchanged.
                    if (extDevSelectedInfo is not null)
                    {
                        GlobalSetup.Data.ExtControlDevName = extDevSelectedInfo.DevNameStr;
                    }

                    await Application.Current.MainPage.Navigation.PopAsync();

                    break;
            }
        };

        // This method only adds items to the list when the page sends "Action".
        await Application.Current.MainPage.Navigation.PushAsync(pageListToSelect);
    }

    private async void ControlOnTapped(object sender, TappedEventArgs e)
    {
        await Application.Current.MainPage.Navigation.PopAsync();
    }

    private void ShowActivationInfo()
    {
        (bool activationState, string deviceCode, string deviceState) = XUtils.Security.SecurityUtils.ActivationCheck();

        GlobalStatic.AppActivationState = activationState;

        if (GlobalStatic.AppActivationState)
        {
            // The user code label changes only when activated; otherwise it keeps its previous
            // text.
            infUsrCode.Text = deviceCode + "XXX";
        }

        // Activate and copy are enabled only while not activated, and deactivate only while
        // activated.
        infActYes.IsEnabled = !GlobalStatic.AppActivationState;
        infActNo.IsEnabled = GlobalStatic.AppActivationState;
        infActCopy.IsEnabled = !GlobalStatic.AppActivationState;

        infActState.Text = GlobalStatic.AppActivationState ? "Stav aktivace:" : "Systémový kód:";
        infActiveYesNo.Text = GlobalStatic.AppActivationState ? "Aktivováno (" + deviceState + ") [" + SecurityUtils.CodeType.ToString() + "]" : "Neaktivováno   ";
        infActiveYesNo.TextColor = GlobalStatic.AppActivationState ? Colors.Green : Colors.Red;
        // When not activated, the code is the first three characters of the platform type name, a
        // colon and the system ident, so a type named Windows gives "Win:" followed by the ident.
        infActiveCode.Text = GlobalStatic.AppActivationState ? "" : XUtils.XPlatform.PlatformUtils.SystemTypeAsString.ToString()[..3] + ":" + SecurityUtils.GetSystemIdent();
    }

    private void ShowHomeAssistInfo()
    {
        // Shows "---" when there is no setup or its address is blank, and the port appears only
        // together with an address.
        lOthersHAIp.Text = "IP: " + ((HomeAssistantUtils.setup == null || string.IsNullOrWhiteSpace(HomeAssistantUtils.setup.Address)) ? "---" : HomeAssistantUtils.setup.Address + " / " + HomeAssistantUtils.setup.Port);
        lOthersHAToken.Text = "Token: " + ((HomeAssistantUtils.setup == null || string.IsNullOrWhiteSpace(HomeAssistantUtils.setup.AccessToken)) ? "---" : HomeAssistantUtils.setup.AccessToken);

        // The tooltip carries the same text as the token label.
        ToolTipProperties.SetText(lOthersHAToken, lOthersHAToken.Text);
    }
}
