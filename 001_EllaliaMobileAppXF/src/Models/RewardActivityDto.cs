/*
 * Reward statement for an account: a date, a points total and an array of transactions. Each
 * transaction has reward and creation dates, a card number, a description and an amount.
 */
using System;
using Newtonsoft.Json;

namespace Ellalia.Mobile.AppXF.Models
{
    public class RewardActivityDto
    {
        public string AccountName { get; set; }

        public string AccountNumber { get; set; }

        public DateTime Date { get; set; }

        public int BPoints { get; set; }

        public RewardTransactionDtoBase[] Transactions { get; set; }

        /// <summary>
        /// Not read from JSON, so it is false unless code sets it.
        /// </summary>
        [JsonIgnore]
        public bool CanViewMyStatement { get; set; }
    }

    public class RewardTransactionDtoBase
    {
        public DateTime RewardDate { get; set; }

        public DateTime Created { get; set; }

        public string CardNumber { get; set; }

        public string TransactionDescription { get; set; }

        public decimal RewardAmount { get; set; }
    }
}
