namespace Com.Google.Android.Gms.Common.Api {

    /**
     * Result interface.
     */
    public interface Result {
        /**
         * Gets the status associated with this result.
         *
         * @return the status of the result.
         */
        Status getStatus();
    }

    /// <summary>
    /// Limited to Result types, so onResult can always call getStatus on its argument.
    /// </summary>
    public interface ResultCallback<R> where R : Result{
        void onResult(R arg_Result_1);
    }
}
