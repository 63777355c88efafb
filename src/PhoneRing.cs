#region using

using System;
using System.Runtime.InteropServices;

#endregion

namespace testm2
{
    /// <summary>
    /// Holds only the driver's message numbers, event codes and P/Invoke entry points, with no
    /// state of its own. Each import is resolved from TmA4DrvM.dll on its first call, so a missing
    /// DLL or export fails at that call with DllNotFoundException or EntryPointNotFoundException,
    /// not at startup. With no CharSet set, string arguments are marshaled as ANSI, and bool
    /// returns and arguments are marshaled as 4-byte Win32 BOOL values.
    /// </summary>
    class PhoneRing
    {

         /// <summary>
        ///  自定义事件结构
        /// </summary>
        public struct EDATA
        {
            /// <summary>
            /// Result is a 4-byte int placed directly before Buf. The native side sees EDATA as 4 +
            /// 46 = 50 bytes of data, so the field order and types here must not change.
            /// </summary>
            public int Result;
            /// <summary>
            /// ByValArray with SizeConst 46 lays the array inline as exactly 46 bytes, not as a
            /// pointer. Changing 46 changes the size of every TEvent that TV_GetEvent fills by ref.
            /// Buf must be allocated to 46 bytes before an instance goes out by ref, because the
            /// marshaler copies a fixed 46 bytes from it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 46)]
            public byte[] Buf;
        }
        /// <summary>
        /// Passed by ref to TV_GetEvent, so its sequential field order is the native layout. With
        /// default packing, the 2-byte iChannel is followed by 2 bytes of padding so that EventType
        /// starts at offset 4. Data starts at offset 8, and its 50 bytes round up to 52, giving 60
        /// bytes in all. Reordering fields or changing iChannel from Int16 shifts every later
        /// offset.
        /// </summary>
        public struct TEvent
        {
            /// <summary>
            /// 只有当为语音板时此值有用，指明发生事件的通道号
            /// 为固件版时该结构体成员改名为bDial为0时msg参数只用来判断MESSAGE类型，为1时用来获得bDial的值,bDial用于播放拨号音。在电话拨通前该值为0;电话拨通后，若播放拨息音，则为1，若不拨号音返回0；在电话振铃后返回0，摘机后，若播放拨号音则返回1，不拨号音返回0
            /// </summary>
            public System.Int16 iChannel;
            /// <summary>
            /// 检测到的事件类型
            /// </summary>
            public int EventType;
            /// <summary>
            /// 相关数据，如转存过程中实际录音长度
            /// </summary>
            public EDATA  Data;
        }
        #region 消息定义

        /// <summary>
        /// This is the Windows WM_USER base, so all the driver messages below sit in the private
        /// range above the system messages. Each value must equal what the driver posts to the
        /// window registered with TV_RegMsgWnd, because these constants are compared against the
        /// incoming message number.
        /// </summary>
        private const int WM_USER          = 0x0400;

        /// <summary>
        /// The base of the driver's range: 0x0400 + 700 = 1724. The other messages are offsets from
        /// this value, except the FSK external call-in message below.
        /// </summary>
        public const int TI_USBPLUG_MESSAGE      = WM_USER + 700;//USB插拔消息
        /// <summary>
        /// Set at +799 rather than in the +700 run, giving 0x0400 + 799 = 1823. It stays clear of
        /// the contiguous block, which ends at +730 = 1754.
        /// </summary>
        public const int TI_FSKEXCALLIN_MESSAGE   = WM_USER + 799;//检测到FSK电话拍入消息,可读取发送的内容 
        /// <summary>
        /// Offsets 1, 2 and 4 above the base have no constant here. This one is 1724 + 3 = 1727.
        /// </summary>
        public const int TI_RECORDBUF_MESSAGE     = WM_USER + 3 +700;//指定内存录音已经完成
        /// <summary>
        /// 1724 + 5 = 1729. This is the message whose details TV_GetEvent's ee parameter is
        /// documented to report.
        /// </summary>
        public const int TI_PLAYBUFEND_MESSAGE    = WM_USER + 5 +700;//指定内存块播放完毕
        /// <summary>
        /// 1724 + 6 = 1730. This is the line hang-up signal, separate from TI_TELHANGUP_MESSAGE,
        /// which concerns the extension phone.
        /// </summary>
        public const int TI_HANGUP_MESSAGE        = WM_USER + 6 +700;//检测到挂机信号
        public const int TI_GETDTMF_MESSAGE       = WM_USER + 7 +700;//内存搜索到DTMF
        public const int TI_DTMFCALLIN_MESSAGE    = WM_USER + 8+700;//检测到DTMF电话拍入消息,可读取发送的内容
        /// <summary>
        /// 1724 + 9 = 1733, for line off-hook. Compare TI_TELOFFHOOK_MESSAGE for the extension.
        /// </summary>
        public const int TI_OFFHOOK_MESSAGE       = WM_USER + 9 +700;//检测到摘机信号
        /// <summary>
        /// 1724 + 10 = 1734.
        /// </summary>
        public const int TI_CALLIN_MESSAGE        = WM_USER + 10 +700;//检测到振铃信号，WPARAM发生事件的通道号
        /// <summary>
        /// 1724 + 11 = 1735. TV_StartDialEx return codes 1 and 3 mean the final result arrives
        /// later through this message.
        /// </summary>
        public const int TI_DIALEND_MESSAGE       = WM_USER + 11 +700;//拨号结束，WPARAM为发生事件的通道号LPARAM为成功,失败
        public const int TI_TELOFFHOOK_MESSAGE    = WM_USER + 12+700;//telephone摘机，WPARAM为发生事件的通道号
        public const int TI_TELHANGUP_MESSAGE     = WM_USER + 13+700;// telephone 被挂机,WPARAM为发生事件的通道号
        /// <summary>
        /// 1724 + 14 = 1738.
        /// </summary>
        public const int TI_TELCALLOUT_MESSAGE    = WM_USER + 14+700;//telephone被拍入信号,WPARAM为发生事件的通道号
        public const int TI_NOBODY_MESSAGE        = WM_USER + 15+700;// telephone为摘机，WPARAM发生事件的通道号
        public const int TI_PLAYFILEEND_MESSAGE   = WM_USER + 16+700;//文件播放结束，WPARAM为发生事件的通道号 
        /// <summary>
        /// 1724 + 17 = 1741. The channel comes in LPARAM here, not WPARAM as in most of the
        /// neighbouring messages.
        /// </summary>
        public const int TI_BUSY_MESSAGE          = WM_USER + 17+700;//拨号时忙音信号LPARAM为发生事件的通道号
        /// <summary>
        /// 1724 + 18 = 1742. This is distinct from the +799 FSK external call-in message, so a
        /// handler that expects FSK call-ins has to match both values.
        /// </summary>
        public const int TI_FSKCALLIN_MESSAGE     = WM_USER + 18+700;//检测到FSK电话拍入消息,可读取发送的内容
        public const int TI_TELDIAL_MESSAGE       = WM_USER + 19+700;//WPARAM为电话的通道
        public const int TI_STOPCALLIN_MESSAGE    = WM_USER + 20+700;//连续拍入检测停止,WPARAM为发生事件的通道号
        /// <summary>
        /// 1724 + 21 = 1745. LPARAM tells which audio device failed, per the note beside it.
        /// </summary>
        public const int TI_DEVICEERROR_MESSAGE   = WM_USER + 21+700;//LPARAM,If 0,is ploy device,If 1, is record device
        public const int TI_GETDTMFCHAR_MESSAGE   = WM_USER + 22+700;//外线DTMF按键消息 
        public const int TI_SILENCE_MESSAGE       = WM_USER + 23+700;//录音超时
        /// <summary>
        /// 1724 + 24 = 1748.
        /// </summary>
        public const int TI_DTMFCALLINTIMEOUT_MESSAGE = WM_USER + 24+700;//超过StopDetectDtmfCallin和StopDetectDtmfCallin参数（pDTMFChar和pCode）设置的最大长度，返回检测不到电话拍入
        public const int TI_MICSTATUS_MESSAGE     = WM_USER + 25+700;//检测到Mic不在位
        /// <summary>
        /// 1724 + 26 = 1750.
        /// </summary>
        public const int TI_FLASHEND_MESSAGE      = WM_USER + 26+700;//FLASH时长结束，如查找FLASH事件后，需要把得到终止音，WPARAM发生事件的通道号
        public const int TI_DIALTONE_MESSAGE      = WM_USER + 27+700;// 检测到拨号音
        public const int TI_RINGBACK_MESSAGE      = WM_USER + 28+700;//连续检测到回铃音 ，WPARAM为发生事件的通道号
        public const int TI_NOPSTNLINE_MESSAGE    = WM_USER + 29+700;//检测到无PSTN线路，WPARAM为发生事件的通道号
        /// <summary>
        /// 1724 + 30 = 1754, the highest value in the contiguous block.
        /// </summary>
        public const int TI_SENDCALLIDEND_MESSAGE = WM_USER + 30+700;//来电显示结束
        #endregion


        #region 消息集
        /// <summary>
        /// 拍入事件
        /// </summary>
        public const int TEvent_InterOffHook      = 0;
		/// <summary>
        /// 响铃事件
		/// </summary>
        public const int TEvent_Ring              = 3;
		/// <summary>
        /// 检测拨号音结束
		/// </summary>
        public const int TEvent_DialEnd           = 4;
		/// <summary>
        /// 录音或播放已结束
		/// </summary>
        public const int TEvent_PlayEnd           = 5;
		/// <summary>
        /// 检测到DTMF信号
		/// </summary>
        public const int TEvent_GetChar           = 10;
		/// <summary>
        /// 检测到摘机信号
		/// </summary>
        public const int TEvent_OffHook           = 11;
		/// <summary>
        /// 检测到挂机信号
		/// </summary>
        public const int TEvent_HangUp            = 12;
		/// <summary>
        /// 检测到听筒为摘机
		/// </summary>
        public const int TEvent_Nobody            = 13;
		/// <summary>
        /// 在拨号时检测到忙音
		/// </summary>
        public const int TEvent_Busy              = 14;
		/// <summary>
        /// 检测到本机被拍入
		/// </summary>
        public const int TEvent_InterHangUp       = 19;
		/// <summary>
        /// 动态检测到MIC插入，
		/// </summary>
        public const int TEvent_MicIn             = 41;
		/// <summary>
        ///  动态检测到MIC拔出
		/// </summary>
        public const int TEvent_MicOut            = 42;
        /// <summary>
        /// 拨号事件，通知用户只返回，用于捕获被播放的拨号音
        /// </summary>
        public const int TEvent_Dial              = 28;
        /// <summary>
        /// 检测到内线音
        /// </summary>
        public const int TEvent_GetInterChar      = 29;
        /// <summary>
        /// 检测到FSK信号
        /// </summary>
        public const int TEvent_GetFsk            = 30;
        /// <summary>
        /// 检测到分机摘机
        /// </summary>
        public const int TEvent_TelCallOut        = 33;
        /// <summary>
        /// 检测到扬声器有声音
        /// </summary>
        public const int TEvent_SpkIn             = 34;
        /// <summary>
        /// 扬声器声音消失
        /// </summary>
        public const int TEvent_SpkOut            = 35;

        #endregion

         #region 动态链接库导入

        /// <summary>
        /// 检测事件
        /// </summary>
        /// <param name="iChannel">通道号</param>
        /// <param name="ee">获取TI_PLAYBUFEND_MESSAGE详细信息</param>
        /// <returns>返回已捕获的事件编码</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_GetEvent(short iChannel, ref TEvent ee);

        /// <summary>
        /// 是否加密DLL和硬件的协议
        /// </summary>
        /// <param name="bEnable">是否加密</param>
        [DllImport("TmA4DrvM.dll")]
        public static extern void TV_EnableCryptOfSerial(bool bEnable);

        /// <summary>
        /// 设置，获得DTMF信号的强度，如在动态链接库(DLL)中TV_Initialize后，调用TV_SetDTMFParam(2,0,0.8,1);
        ///则在TV_Initialize中内部实现的强度都变为0.8，以后所有的DTMF操作，强度都是0.8
        /// </summary>
        /// <param name="nFlow">为1时获得当前使用的强度值，为2时为设置强度值</param>
        /// <param name="nSlow">nFlow为2时用此参数选择要设置的参数</param>
        /// <param name="nValue">设置的值或者是得到的值，nFlow为1时此值无效</param>
        /// <param name="nNum">本参数总是为1</param>
        /// <returns></returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern double TV_SetDTMFParam(int nFlow, int nSlow, double nValue, int nNum);

        /// <summary>
        /// Returns an int status from the driver. The TV_SetDTMFParam notes describe its settings
        /// as applying after this call, so setup calls of that kind should follow it.
        /// TV_InitializeEX is the variant for choosing a device type when several identical cards
        /// are present.
        /// </summary>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_Initialize();

        /// <summary>
        /// 获取用于和固件版交互的版本号
        /// </summary>
        /// <returns>返回16进制的版本号</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int Tma4drv_DLL_Version(string code);
        
        /// <summary>
        /// Meant to be paired with TV_CloseDoPlay on the same channel. The bool result is a 4-byte
        /// BOOL marshaled from native code.
        /// </summary>
        [DllImport("TmA4DrvM.dll")]
        public static extern bool TV_OpenDoPlay(short iChannel);
        /// <summary>
        /// Releases what TV_OpenDoPlay opened for the same iChannel. It takes a short, so a channel
        /// number must fit in Int16 like every other iChannel here.
        /// </summary>
        [DllImport("TmA4DrvM.dll")]
        public static extern bool TV_CloseDoPlay(short iChannel);

        /// <summary>
        /// 重新初始化设备,不能在ISA,PCI(96A3)设备上使用
        /// </summary>
        /// <returns>成功返回bFALSE</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern bool TV_ReInit();


        /// <summary>
        /// 关闭设备，如果只用于显示，本函数可以不调用
        /// </summary>
        [DllImport("TmA4DrvM.dll")]
        public static extern void TV_Disable();

        /// <summary>
        /// 检测是否有摘机信号
        /// </summary>
        /// <param name="iChannel">通道号</param>
        /// <returns>1是摘机，0无信号</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_OffHookDetect(short iChannel);

        /// <summary>
        /// 检测是否有振铃
        /// </summary>
        /// <param name="iChannel">通道号</param>
        /// <returns>1是摘机，0无信号</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_RingDetect(short iChannel);

        /// <summary>
        /// 使电话摘机
        /// </summary>
        /// <param name="iChannel">通道号</param>
        [DllImport("TmA4DrvM.dll")]
        public static extern void TV_OffHookCtrl(short iChannel);


         /// <summary>
        /// 使电话挂机
         /// </summary>
         /// <param name="iChannel">通道号</param>
        [DllImport("TmA4DrvM.dll")]
        public static extern void TV_HangUpCtrl(short iChannel);

        /// <summary>
        /// 设置发送的DTMF速度，所有的TV_StartDial均受此设置影响
        /// </summary>
        /// <param name="speed">发送DTMF信号的速度为0-7,其中0,7最快，3最慢，默认6</param>
        [DllImport("TmA4DrvM.dll")]
        public static extern void TV_SetSendDTMFSpeed(int speed);

        /// <summary>
        /// 拨号
        /// </summary>
        /// <param name="iChannel">通道号</param>
        /// <param name="code">要拨打的字符串例如;"aC32334453";a C代表二次拨号，有的已没效果如在PBX上的FLASH 32334453号码</param>
        /// <param name="st">本参数无效</param>
        /// <param name="stl">如果为bTRUE，在拨号完成后才等两秒后返回，中间可返回其他的消息，moni=true时本参数无效，强制为bTRUE</param>
        /// <returns>返回0失败,1下面返回TI_DIALEND_MESSAGE的结果失败，2成功，3已在拨号，等下面返回TI_DIALEND_MESSAGE的结果，其中a无效，如果以前成功，不会重复拨号直接返回这个结果</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_StartDialEx(short iChannel, string code,bool st,bool stl);

        /// <summary>
        /// 停止正在拨打的号码
        /// </summary>
        /// <param name="iChannel">通道号</param>
        /// <returns>不重要，不用判断</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_StopDial(short iChannel);

        /// <summary>
        /// 检测拨号信号
        /// </summary>
        /// <param name="ProcessBuf">返回字符串头</param>
        /// <param name="nBufLen"></param>
        /// <returns>非0表示没有拨号信号</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int VS_GetSigFreq(System.Text.StringBuilder ProcessBuf, int nBufLen);

        /// <summary>
        /// 设置能判断的拨号头的最大最小码
        /// </summary>
        /// <param name="freq">第一个频率</param>
        /// <param name="freq1">第二个频率</param>
        /// <param name="ID">频率ID</param>
        /// <returns>返回</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern bool VS_SetSigFreq(int freq,int freq1,int ID);


        /// <summary>
        /// 播放录音文件，本参数同于A3上的硬件录音文件或A4/A8上自定义的录音文件，播放时自动检测格式
        /// </summary>
        /// <param name="iChannel">通道号</param>
        /// <param name="FilePath">要播放的文件名，含文件路径</param>
        /// <param name="lSeek">二进制开始位置。</param>
        /// <param name="lMaxNum">最大播放二进制数据长度</param>
        /// <param name="bOpenPlay">是否先摘机//仅对a3x</param>
        /// <param name="bReplay">是否实时重播</param>
        /// <param name="bSetVolume">是否设置初始的音量，如为false,则使用前面设置的音量.仅对a3x</param>
        /// <param name="nTimeout">设置的超时时间，达到此时间后停止播放，0为无限长</param>
        /// <returns>失败返回0,其他我立即成功</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_StartPlayFile(short iChannel, string FilePath, int lSeek, int lMaxNum, bool bOpenPlay, bool bReplay, bool bSetVolume, int nTimeout);

        /// <summary>
        /// 中止当前播放文件
        /// </summary>
        /// <param name="iChannel">通道号</param>
        /// <param name="lDevID">此参数无效</param>
        /// <returns>失败返回零,其他为成功</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_StopPlayFile(short iChannel, int lDevID);

        
        /// <summary>
        /// 录音
        /// </summary>
        /// <param name="iChannel">通话号</param>
        /// <param name="fname">录音文件，含路径</param>
        /// <param name="fseek">文件录音的位置//A4/A8/或A3的自定义文件格式</param>
        /// <param name="num">录音的最大值//A4/A8/或A3的自定义文件格式</param>
        /// <returns>失败返回零,其他为成功</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_StartRecordFile(short iChannel, string fname, int fseek, int num);

        /// <summary>
        /// 停止录音文件
        /// </summary>
        /// <param name="iChannel">通道号</param>
        /// <param name="nDevID">此参数无效</param>
        /// <param name="bClearBusy"></param>
        /// <returns></returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_StopRecordFile(short iChannel, int nDevID, bool bClearBusy);

        /// <summary>
        /// 判断的设备是否初始化成功
        /// </summary>
        /// <param name="iDeviceID">此参数无效，用0  PCI96A3 iChanne通道号，其他iDeviceID设备号</param>
        /// <returns>成功为bTRUE</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern bool TV_GetInitState(int iDeviceID);

        /// <summary>
        /// 设置通道音量
        /// </summary>
        /// <param name="iLevel">音量值最大15</param>
        /// <param name="iType">类型,最大与最小根据型号有区别</param>
        [DllImport("TmA4DrvM.dll")]
        public static extern void TV_SetVolume(int iLevel, int iType);

        /// <summary>
        /// 取得通道音量
        /// </summary>
        /// <param name="iType"></param>
        /// <returns></returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_GetVolume(int iType);

        /// <summary>
        /// 判断分机是否摘机
        /// </summary>
        /// <param name="iChannel">通道号</param>
        /// <returns>摘机返回为bFALSE</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern bool TV_GetTelState(short iChannel);

        /// <summary>
        /// 读设备的PC状态
        /// </summary>
        /// <param name="nPcState">0x83挂机，0xC3摘机</param>
        /// <returns>true成功</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern bool TV_GetPcState(out int nPcState);

        /// <summary>
        /// 判断分机通话状态,此函数无效，请用自定义的查询函数
        /// </summary>
        /// <param name="iChannel">通道号</param>
        /// <returns>摘机后连续2秒后有声音</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern bool TV_IsTalkState();

        /// <summary>
        /// 判断是否有拨号音
        /// </summary>
        /// <param name="iChannel"></param>
        /// <returns></returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern bool TV_CheckDialSignal();

        /// <summary>
        /// 设置或解除分机的直通状态
        /// </summary>
        /// <param name="iTelSpeed">设置或解除分机直通,值参考：
                                    ///#define Silence         00       不接分机
                                    ///#define TeltoLine       01       直通PSTN线路
                                    ///#define TeltoPC         02       分机只传向PC
                                    ///#define PCtoTel         03       PC只传向分机
                                    ///#define PCToLine        04       PC只传向PSTN
                                    ///#define LineToPC        05       PSTN只传向PC
                                    ///#define PCToLineAndTel  06       PC传向PSTN接分机
                                    ///#define PCToTel         07       PC传向分机</param>
                                    ///#define LineToTel       08       PSTN只传向Tel</param>
        /// <param name="bType">直通模式，bTRUE=快速模式，bFALSE=PC两个语音流路通过分别使用2个7188的定时I口接受输出，要使快速模式语音数据流采用通过16bit总线实现1路语音全双工实现，需更换相应的硬件，目前96A3B3未测试OK，其他型号支持</param>
        [DllImport("TmA4DrvM.dll")]
        public static extern void TV_SetLocalTelSpeed(int iTelSpeed, bool bType);

        /// <summary>
        /// 取得拨号时剩余的展号
        /// </summary>
        /// <param name="iChannel">通道号</param>
        /// <returns>返回在拨打的剩余字符未完成拨号</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_DialRest(short iChannel);

        /// <summary>
        /// 取得设备的序列号
        /// </summary>
        /// <param name="serial">序列号字符串</param>
        /// <returns>成功返回为bTRUE</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern bool TV_GetSerial(System.Text.StringBuilder serial);

        /// <summary>
        /// 返回在线程中未被弹出的编号
        /// </summary>
        /// <returns>返回编号请查帮助的错误代码</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_GetLastError();


        /// <summary>
        /// 清除在线程列表中未被处理的事件
        /// </summary>
        /// <returns>返回成功除掉的个数</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_ClearEvent();

        /// <summary>
        /// 在a3上启用/禁止软件模式，请在初始化时启用此方式，软件的频率是5/7 启用或禁止硬件利用I口定时器采样，以用于计算PC声卡收发电话的采样频率是8000，PC声卡不支持。或其他频率，如果算DTMF时死机，请考虑软件设置为硬件时的采样
        /// </summary>
        /// <param name="bEnable">true启用软件，false禁止软件</param>
        [DllImport("TmA4DrvM.dll")]
        public static extern void TV_EnableSoftWare(bool bEnable);

        /// <summary>
        /// 检测是否有振铃信号的开关，实现接机后采用指定动作，需要振铃个数大于5个才能被检测出来，即有振铃后经过2秒还在振铃才认为有振铃
        /// </summary>
        /// <param name="bEnable"></param>
        [DllImport("TmA4DrvM.dll")]
        public static extern void TV_EnableRing(bool bEnable);

        /// <summary>
        /// 设置检测DTMF能力，默认为0
        /// </summary>
        /// <param name="nLevel"> 0，强检测（检测最强的一个DTMF，如果能量相同返回高的） 
                                    //1，弱检测，返回第一捡测到的DTMF</param>
        [DllImport("TmA4DrvM.dll")]
        public static extern void TV_SetCheckDTMFLevel(int nLevel);

        /// <summary>
        /// 设置拨号的音量默认0Xc,只有拨本机计算机时才需要调用
        /// </summary>
        /// <param name="nLevel"></param>
        [DllImport("TmA4DrvM.dll")]
        public static extern void TV_SetDialVolLevel(int nLevel);

        /// <summary>
        /// 快速忙音次数默认值=20次。检测到设置的快速忙音次数后，立即认为是忙音。
        /// </summary>
        /// <param name="nBusyNum"></param>
        [DllImport("TmA4DrvM.dll")]
        public static extern void TV_SetBusyNum(int nBusyNum);

        /// <summary>
        /// 录音最长无声限制，0无录音限制，默认15秒无声限制
        /// </summary>
        /// <param name="nSileLength"></param>
        [DllImport("TmA4DrvM.dll")]
        public static extern void TV_SetSileLength(int nSileLength);

        /// <summary>
        /// 拍入设置：bTRUE true响铃时振铃信号有丢失时，认为是拍入；false,响铃时，摘机信号与振铃信号正常反映，默认bTRUE
        /// </summary>
        /// <param name="bType"></param>
        [DllImport("TmA4DrvM.dll")]
        public static extern void TV_SetOffHookType(bool bType);

        /// <summary>
        /// 读取FindSoundInReg注册表中录音的记录，记录了中录音的记录路径和文件名
        /// </summary>
        /// <param name="pOutBuf">IN OUT类型，（输入时为：文件名 输出时为：完整文件名）主要需保留存储pOutBuf的首地址以释放内存</param>
        /// <param name="iLen">0获取文件名称长度 1获取路径长度</param>
        /// <returns>读取的状态 0未知错误</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_GetSoundRecordFilePath(System.Text.StringBuilder pOutBuf, int iLen);

        /// <summary>
        /// 判断是否已经插入SMirC.dll 进行软件Mic或Spk数据传输.
        /// </summary>
        /// <returns></returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern bool TV_IsMicSpkEnable();

        /// <summary>
        /// 设置是否使用系统软件Mic替代硬件Mic ,用于PCI A6,-no check DeviceMAX channels.
        /// </summary>
        /// <param name="iChannel"> 通道号</param>
        /// <param name="bEnable">是否使用系统软件Mic</param>
        /// <returns></returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern bool TV_EnableMicSpk(short iChannel, bool bEnable);

        /// <summary>
        /// 获得设备数
        /// </summary>
        /// <returns></returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_GetDeviceNum();

        /// <summary>
        /// 取UINT型高16位
        /// </summary>
        /// <param name="uValue"></param>
        /// <returns></returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_GetHighWORD(int uValue);

        /// <summary>
        /// 获得指定设备的序列号
        /// </summary>
        /// <param name="iDeviceID">设备号</param>
        /// <returns></returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_GetSerial(int iDeviceID);

        /// <summary>
        /// 设置Mic开关 用于外部
        /// </summary>
        /// <param name="iChannel">为-1时关掉所有通道的Mic，其他关掉指定通道的Mic</param>
        /// <param name="bEnable"></param>
        /// <returns></returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern bool TV_EnableMic(short iChannel, bool bEnable);


        /// <summary>
        /// 设置消息，需要返回事件时调用
        /// </summary>
        /// <param name="iChannel">通道号</param>
        /// <param name="hWnd">应用程序当前窗口句柄</param>
        /// <param name="bType">bTRUE 完全一次性消息 bFALSE自由消息 建议用bTRUE</param>
        /// <returns>返回为bTRUE</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern bool TV_RegMsgWnd(short iChannel, IntPtr hWnd, bool bType);

        /// <summary>
        /// 指定设备初始化，用于有多张相同卡的设备
        /// </summary>
        /// <param name="dwDeviceType">TYPE_ALL=0x00000000,{自动搜索所有类型} TYPE_NTA3 = 0x00001,{NT4.0下的A3程序} TYPE_96A3 = 0x00002{98以上的A3程序},TYPE_A6 = (unsigned char)0x00004 = {A6设备} TYPE_7F = (unsigned char)0x00008 = (unsigned char){0x0x0f} = {rs232设备}</param>
        /// <param name="bWaitForInsert">for no toehistory，true wait for insert PC set false</param>
        /// <returns>return channels,fail return 0</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_InitializeEX(int dwDeviceType, bool bWaitForInsert);

        /// <summary>
        /// 返回所有设备的通道数目之和
        /// </summary>
        /// <returns>返回设备数量失败返回0#参考</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern int TV_GetChannels();

        /// <summary>
        /// 用于A6在PC模式下启用/禁止内部回声删除算法
        /// </summary>
        /// <param name="iChannel">为-1时关掉所有通道，其他关掉指定通道</param>
        /// <param name="bEnable">T开启回声删除算法F关闭回声算法</param>
        /// <returns>返回值空</returns>
        [DllImport("TmA4DrvM.dll")]
        public static extern bool TV_EnableEchoCanceller(short iChannel, bool bEnable);

        #endregion



    }
}
