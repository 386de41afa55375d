// Each name is a taskType of the taskrule table (compared by name).
public enum EnumTaskType
{
    completeLvIn12Hour,
    earnCoins,
    earnTip,
    friendHelpCoins,
    keepOnline,
    presentEnergy,
    useAddCustomer,
    useAddLevelTime,
    useFriendHelp,
    usePropsA,
    usePropsB,
    usePropsC,
    usePropsD,
    watchAd,
}
