/*
 * Base for a USB HID device. It holds the report buffers, starts and stops an optional reading
 * loop, and matches sent commands with their answers. Subclasses supply Open, ReportOutSend and
 * ReportInRecv; the base versions return NotImplemented. With ReceiveByThread set, Start runs
 * ReportInReading, which keeps calling ReportInRecv. A report that arrives while
 * ReportSendAndReceive is waiting goes to ReportInBytesAns, and any other report goes to
 * OnReportInBytes. ansWaitState is the only link between the loop and the waiting sender, so
 * answers are caught only while the loop runs.
 */
namespace XUtils.Commun.USBHID;
public class UsbHidDevBase {
    public USBHIDInfo? devInfo;
    /// <summary>
    /// Used by ReportSendAndReceive only when it is given a negative wait time.
    /// </summary>
    public int ReportInTimeToWait { get; set; } = 10000;//in ms
    public byte[]? ReportOutBytes;
    public byte[]? ReportInBytes;
    public byte[]? ReportInBytesAns;
    public byte[]? ReportFeature;
    public bool ReceiveByThread;
    public DelReportInBytes? OnReportInBytes;

    protected Thread? dataReadingThread;
    protected bool receiving;

    /// <summary>
    /// The sender sets Wait, and the reading loop sets Yes when a matching report arrives.
    /// </summary>
    protected enum AnswerState { None = 0, Wait, Yes, TimeOut, Abort }
    protected AnswerState ansWaitState;
    /// <summary>
    /// The command that a pending answer belongs to; it is compared with byte 2 of the out report.
    /// </summary>
    protected AppThis.Global.GlobalConsts.EnExtDevCmds ansWaitCmd;

    protected Object? Tag { get; set; }
    public byte ReportID { get; set; }

    public virtual async Task<(CommunConsts.EnDone done, string? ErrLine)> Open(string? devStrIn, USBHIDInfo? devInfoIn) {
        return (CommunConsts.EnDone.NotImplemented, null);
    }

    public virtual (CommunConsts.EnDone done, string? ErrLine) Start() {
        var done = CommunConsts.EnDone.Ok;
        string? errLine = null;
        if (ReceiveByThread == true) {
            (done, errLine) = ReceiveStart();
        }
        return (done, errLine);
    }

    public virtual (CommunConsts.EnDone done, string? ErrLine) Stop() {
        var done = CommunConsts.EnDone.Ok;
        string? errLine = null;
        if (ReceiveByThread == true) {
            (done, errLine) = ReceiveStop();
        }
        return (done, errLine);
    }

    public virtual (CommunConsts.EnDone done, string? ErrLine) Close() {
        return (CommunConsts.EnDone.NotImplemented, null);
    }

    public virtual async Task<CommunConsts.EnDone> ReportOutSend(params byte[]? vals) {
        return CommunConsts.EnDone.NotImplemented;
    }

    public virtual async Task<CommunConsts.EnDone> ReportInRecv() {
        return CommunConsts.EnDone.NotImplemented;
    }

    public virtual (CommunConsts.EnDone done, string? ErrLine) ReceiveStart() {
        receiving = true;
        // A background thread, so the reading does not keep the process alive.
        dataReadingThread = new Thread(ReportInReading);
        dataReadingThread.IsBackground = true;
        dataReadingThread.Start();
        return (CommunConsts.EnDone.Ok, null);
    }

    public virtual (CommunConsts.EnDone done, string? ErrLine) ReceiveStop() {
        // Clearing the flag ends the loop once its current read returns; the thread is not joined.
        receiving = false;
        if (dataReadingThread != null) {
            dataReadingThread = null;
        }
        return (CommunConsts.EnDone.Ok, null);
    }

    private async void ReportInReading() {
        while (receiving) {
            //odchytne data z asynchorního čtení a při zadaném Answeru je pošle do Answeru
            var done = await ReportInRecv();
            if (done == CommunConsts.EnDone.Ok) {
                // A report counts as the answer only while a wait is pending and byte 2 of the
                // last sent report equals the awaited command. The content of the incoming report
                // is not checked.
                if (ansWaitState == AnswerState.Wait && ReportOutBytes![2] == (byte)ansWaitCmd) {
                    // Clearing first zeroes the 100 spare bytes past the copied report.
                    Array.Clear(ReportInBytesAns!);
                    Array.Copy(ReportInBytes!, ReportInBytesAns!, ReportInBytes!.Length);
                    ansWaitState = AnswerState.Yes;
                } else {
                    // Reports that are not taken as an answer go to the subscriber, if there is
                    // one, and are otherwise dropped. Failed reads are skipped without notice.
                    if (OnReportInBytes != null) OnReportInBytes(this, ReportInBytes!);
                }
            }
        }
    }

    /// <summary>
    /// cmd names the awaited answer. A waitTimeMillis of 0 sends without waiting, a positive value
    /// waits that long, and a negative value uses ReportInTimeToWait.
    /// </summary>
    public async Task<(USBHIDConsts.EnCmnStatus cmnStatus, byte[]? buffer)> ReportSendAndReceive(AppThis.Global.GlobalConsts.EnExtDevCmds cmd = AppThis.Global.GlobalConsts.EnExtDevCmds.None, int waitTimeMillis = 0) {
        // The wait is set up before sending, so an answer that comes at once still reaches it.
        ansWaitState = waitTimeMillis == 0 ? AnswerState.None : AnswerState.Wait;
        ansWaitCmd = waitTimeMillis == 0 ? AppThis.Global.GlobalConsts.EnExtDevCmds.None : cmd;
        //pošlou se data, pokud se neodešlou, končí se
        var doneOutSend = await ReportOutSend();
        // A failed send clears the wait, so a later report is not taken as its answer.
        if (doneOutSend != CommunConsts.EnDone.Ok) {
            ansWaitState = AnswerState.None;
            return (USBHIDConsts.EnCmnStatus.SendError, null);
        }
        //pokud se nečeká na odpověď, končí se
        if (waitTimeMillis == 0) return (USBHIDConsts.EnCmnStatus.OK, null);

        //čeká se na odpověď, které se zpracují odpovědi v příchozích datech
        int timeToWait = waitTimeMillis > 0 ? waitTimeMillis : ReportInTimeToWait;
        // Polls every 10 ms and blocks the calling thread. For example, 25 ms becomes 15, then 5,
        // then -5 clamped to 0, which is three sleeps or about 30 ms.
        while (ansWaitState != AnswerState.Yes && timeToWait > 0) {
            Thread.Sleep(10);
            timeToWait = timeToWait - 10;
            if (timeToWait < 0) timeToWait = 0;
        }
        // An expired wait leaves the state at Wait and returns TimeOut.
        switch (ansWaitState) {
            case AnswerState.Yes:
                ansWaitState = AnswerState.None;
                // Returns the shared answer buffer itself, which the next answer clears and
                // overwrites. Its length is the input report plus 100.
                return (USBHIDConsts.EnCmnStatus.OK, ReportInBytesAns);
            case AnswerState.Abort:
                ansWaitState = AnswerState.None;
                return (USBHIDConsts.EnCmnStatus.Abort, null);
            case AnswerState.Wait:
            case AnswerState.TimeOut:
                ansWaitState = AnswerState.None;
                return (USBHIDConsts.EnCmnStatus.TimeOut, null);
            default:
                ansWaitState = AnswerState.None;
                return (USBHIDConsts.EnCmnStatus.Error, null);
        }
    }

    /// <summary>
    /// Gets the device and its ReportInBytes array itself, not a copy.
    /// </summary>
    public delegate void DelReportInBytes(UsbHidDevBase dev, byte[] report);
}
